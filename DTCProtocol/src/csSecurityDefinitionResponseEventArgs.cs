using System;
using System.Collections.Generic;

namespace DTCProtocol
{
    /// <summary>
    /// Holds the list exactly as passed: the symbols indexed by the relay's symbol id, with empty
    /// strings in slots that have no symbol.
    /// </summary>
    public class csSecurityDefinitionResponseEventArgs : EventArgs
    {
        private List<string> instrumentFromDTCMarketSymbolID;

        public csSecurityDefinitionResponseEventArgs(List<string> instrumentFromDTCMarketSymbolID)
        {
            this.instrumentFromDTCMarketSymbolID = instrumentFromDTCMarketSymbolID;
        }

        public List<string> InstrumentFromDTCMarketSymbolID
        {
            get { return this.instrumentFromDTCMarketSymbolID; }
        }
    }
}

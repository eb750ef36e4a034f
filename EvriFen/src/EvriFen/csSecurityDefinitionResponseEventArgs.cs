/*
 * Delivers a list of strings to event handlers. The reference is kept as passed, not copied and
 * not checked for null. The property has no setter, but the list itself stays mutable.
 */
using System;
using System.Collections.Generic;

namespace EvriFen
{
    public class csSecurityDefinitionResponseEventArgs : EventArgs
    {
        private List<string> instrumentFromContractId;

        public csSecurityDefinitionResponseEventArgs(List<string> instrumentFromContractId)
        {
            this.instrumentFromContractId = instrumentFromContractId;
        }

        public List<string> InstrumentFromContractId
        {
            get { return this.instrumentFromContractId; }
        }
    }
}

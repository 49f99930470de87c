// Stand-ins for Windows PowerShell's snap-in base types, which PowerShell 7's
// System.Management.Automation does not hold: CustomPSSnapIn and CmdletConfigurationEntry.
using System;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public abstract class CustomPSSnapIn
    {
        /// <summary>
        /// Returns null by default here, unlike Windows PowerShell, where Name, Vendor and
        /// Description are abstract and must be overridden.
        /// </summary>
        public virtual string Name { get { return null; } }
        public virtual string Vendor { get { return null; } }
        public virtual string Description { get { return null; } }
        public virtual Collection<CmdletConfigurationEntry> Cmdlets { get { return null; } }
    }
}

namespace System.Management.Automation.Runspaces
{
    public class CmdletConfigurationEntry
    {
        public CmdletConfigurationEntry(string name, Type implementingType, string helpFileName)
        {
            Name = name;
            ImplementingType = implementingType;
            HelpFileName = helpFileName;
        }

        public string Name { get; }
        public Type ImplementingType { get; }
        public string HelpFileName { get; }
    }
}

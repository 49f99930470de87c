using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace evteto.view.powershell
{
    /// <summary>
    /// Custom snap-in, installed/registered by InstallUtil.exe, that exposes
    /// every cmdlet defined in this assembly.
    /// </summary>
    [RunInstaller(true)]
    public class PowershellServicePSSnapIn : CustomPSSnapIn
    {
        /// <summary>
        /// Cmdlets contained in this custom snap-in.
        /// </summary>
        private Collection<CmdletConfigurationEntry> _cmdlets;

        /// <summary>
        /// Constructor (default)
        /// </summary>
        public PowershellServicePSSnapIn() : base()
        {
        }

        /// <summary>
        /// Get description for this PSSnapIn.
        /// </summary>
        /// <value>A description for this PSSnapIn.</value>
        public override string Description
        {
            get { return "This Windows PowerShell snap-in contains Windows PowerShell cmdlets used to manage components of View."; }
        }

        /// <summary>
        /// Get name of this PSSnapIn.  This name must be unique for each
        /// PSSnapIn installed on a system.
        /// </summary>
        /// <value>The name of this PSSnapIn.</value>
        public override string Name
        {
            get { return "EvteTo.View.Broker"; }
        }

        /// <summary>
        /// Get vendor of this PSSnapIn.
        /// </summary>
        /// <value>The vendor of this PSSnapIn.</value>
        public override string Vendor
        {
            get { return "EvteTo"; }
        }
        /// <summary>
        /// Get only set of cmdlets in this custom snap-in.
        /// </summary>
        public override Collection<CmdletConfigurationEntry> Cmdlets
        {
            get
            {
                // Every cmdlet in this snap-in points at this one shared help file.
                string helpFileName = "PowershellServiceCmdlets.dll-help.xml";

                // The list is built on the first read and cached, so later reads return the same
                // collection and never rescan the assembly.
                if (_cmdlets == null)
                {
                    _cmdlets = new Collection<CmdletConfigurationEntry>();
                    // Every type in the assembly is scanned, whatever its visibility; GetTypes
                    // throws if any type cannot be loaded.
                    foreach (Type type in this.GetType().Assembly.GetTypes())
                    {
                        object[] attrs = type.GetCustomAttributes(false);
                        // Inherited attributes are excluded, so a subclass of a cmdlet that lacks
                        // its own CmdletAttribute is not registered.
                        CmdletAttribute cmdlet = (CmdletAttribute) Array.Find<object>(attrs, delegate(object attribute) { return attribute is CmdletAttribute; });
                        if (cmdlet != null)
                        {
                            // The command name is Verb-Noun, e.g. verb "Get" and noun "Pool" give
                            // "Get-Pool".
                            string fullCmdletName = cmdlet.VerbName + "-" + cmdlet.NounName;
                            CmdletConfigurationEntry entry = new CmdletConfigurationEntry(fullCmdletName, type, helpFileName);
                            _cmdlets.Add(entry);
                        }
                    }
                }
                return _cmdlets;
            }
        }
    }
}

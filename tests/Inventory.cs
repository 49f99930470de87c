using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evteto.view.powershell.tests
{
    // Each test runs the cmdlets as a user does, in a PowerShell runspace that imports the built module,
    // against its own copy of the sample inventory.
    public abstract class Inventory : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a fresh file name and no edit
        /// leaks into another test.
        /// </summary>
        protected readonly string InventoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        protected string[] Errors = new string[0];
        protected string[] Warnings = new string[0];

        protected Inventory()
        {
            // The shipped copy stays untouched, so AssertRefused can compare against it.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "inventory.json"), InventoryPath);
            Environment.SetEnvironmentVariable("VIEW_SERVER_INVENTORY", InventoryPath);
        }

        public void Dispose()
        {
            File.Delete(InventoryPath);
        }

        protected Collection<PSObject> Run(string script)
        {
            using (PowerShell ps = PowerShell.Create(InitialSessionState.CreateDefault2())) {
                // A new runspace for each call means nothing carries over between calls except the
                // inventory file.
                ps.AddScript("Import-Module '" + Path.Combine(AppContext.BaseDirectory, "PowershellServiceCmdlets.dll") + "'; " + script);
                Collection<PSObject> output = ps.Invoke();
                // Both arrays are replaced on each call, so they hold only the last script's
                // messages.
                Errors = ps.Streams.Error.Select(e => e.Exception.Message).ToArray();
                Warnings = ps.Streams.Warning.Select(w => w.Message).ToArray();
                return output;
            }
        }

        // A request that the cmdlet or the server refuses shows its error and leaves the inventory as it was.
        protected void AssertRefused(string script, string error)
        {
            Run(script);
            Assert.Equal(new[] { error }, Errors);
            // Whole texts are compared, so even rewriting the file with the same content in
            // another layout counts as a change.
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "inventory.json")), File.ReadAllText(InventoryPath));
        }

        // The values of one property of each output object, joined by commas.
        protected string Values(string script, string property)
        {
            // A missing property joins as empty. A value that is not a string throws
            // InvalidCastException.
            return string.Join(",", Run(script).Select(o => (string)o.Properties[property]?.Value));
        }
    }
}

/*
 * Tests for the module's read-side cmdlets. Each test runs scripts through the Inventory base,
 * which uses a fresh runspace and this test's own copy of the sample inventory. The base keeps the
 * error and warning messages of the latest run in Errors and Warnings. Values turns one property
 * of every output object into a comma-joined string, so a whole result list is checked in one
 * assertion. Because each Run overwrites Errors, a check on Errors always refers to the script run
 * just before it.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Xunit;

namespace evteto.view.powershell.tests
{
    public class GetCmdletTests : Inventory
    {
        [Fact]
        public void SnapInRegistersEveryCmdletOfTheAssembly()
        {
            // Asks the snap-in itself for its entries and unwraps each PSObject to the
            // CmdletConfigurationEntry it carries.
            var entries = Run("[evteto.view.powershell.PowershellServicePSSnapIn]::new().Cmdlets").Select(o => (CmdletConfigurationEntry)o.BaseObject).ToList();
            var commands = Run("(Get-Command -Module PowershellServiceCmdlets).Name").Select(o => (string)o.BaseObject);

            // Pins the snap-in to exactly 45 entries, so adding or removing a cmdlet class means
            // changing this number.
            Assert.Equal(45, entries.Count);
            // Both name lists are sorted first, so only the set of names matters: the snap-in must
            // register exactly what the imported module exposes.
            Assert.Equal(commands.OrderBy(n => n), entries.Select(e => e.Name).OrderBy(n => n));
            foreach (CmdletConfigurationEntry entry in entries) {
                // The expected name comes from the class's CmdletAttribute; for example, verb Get
                // and noun Pool give Get-Pool.
                var attribute = (CmdletAttribute)Attribute.GetCustomAttribute(entry.ImplementingType, typeof(CmdletAttribute));
                Assert.Equal(attribute.VerbName + "-" + attribute.NounName, entry.Name);
                Assert.Equal("PowershellServiceCmdlets.dll-help.xml", entry.HelpFileName);
            }
        }

        /// <summary>
        /// Each row gives a listing script, an optional filtered script, the property to read, the
        /// full list and the narrowed list. The Get-EventReportList row has a null filtered script,
        /// so only its listing is checked. The first column of the last row already carries a
        /// required argument.
        /// </summary>
        [Theory]
        [InlineData("Get-ViewVC", "Get-ViewVC -Name vc1*", "vc", "vc1.example.com,vc2.example.com", "vc1.example.com")]
        [InlineData("Get-ComposerDomain", "Get-ComposerDomain -Vc_id vc2*", "Domain", "corp.example.com,lab.example.com", "lab.example.com")]
        [InlineData("Get-Pool", "Get-Pool -PoolType ManualPool", "pool", "sales,dev,apps", "sales")]
        [InlineData("Get-PoolEntitlement", "Get-PoolEntitlement dev", "Sid", "S-1-5-21-100-1001,S-1-5-21-100-2001", "S-1-5-21-100-2001")]
        [InlineData("Get-User", "Get-User -Name AL -Domain corp", "Name", "alice,albert,developers", "alice")]
        [InlineData("Get-ConnectionBroker", "Get-ConnectionBroker s*", "broker", "cs1,ss1", "ss1")]
        [InlineData("Get-DesktopVM", "Get-DesktopVM -IsLinkedClone true", "Name", "sales-01,dev-01,dev-02,spare-01", "dev-01,dev-02")]
        [InlineData("Get-RemoteSession", "Get-RemoteSession -Protocol rdp", "session", "session-1,session-2", "session-2")]
        [InlineData("Get-DesktopPhysicalMachine", "Get-DesktopPhysicalMachine -OS Win*", "pm", "pm-1,pm-2", "pm-1")]
        [InlineData("Get-TerminalServer", "Get-TerminalServer -OS *2003", "pm", "ts-1,ts-2", "ts-2")]
        [InlineData("Get-ProfileDisk", "Get-ProfileDisk -Status unattached", "disk", "disk-alice,disk-bob", "disk-bob")]
        [InlineData("Get-Monitor", "Get-Monitor -Monitor virtual*", "fullName", "cs1-monitor,vc1-monitor", "vc1-monitor")]
        [InlineData("Get-EventReportList", null, "report-name", "user_events,admin_events", null)]
        [InlineData("Get-EventReport -ViewName user_events", "Get-EventReport -ViewName user_events -StartDate 2026-12-02 -EndDate 2026-12-03", "report-result", "1,2,3", "2")]
        public void GetListsTheInventoryAndItsFilterNarrowsIt(string list, string filtered, string property, string all, string narrowed)
        {
            Assert.Equal(all, Values(list, property));
            // With no filtered script, the Errors check below applies to the listing run instead.
            if (filtered != null) {
                Assert.Equal(narrowed, Values(filtered, property));
            }
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Each row names a cmdlet, the parameter it reads from piped objects, a value that
        /// matches, the property to read and the single expected result.
        /// </summary>
        [Theory]
        [InlineData("Get-ViewVC", "Name", "vc2*", "vc", "vc2.example.com")]
        [InlineData("Get-ComposerDomain", "Vc_id", "vc2*", "Domain", "lab.example.com")]
        [InlineData("Get-Pool", "Pool_id", "dev", "pool", "dev")]
        [InlineData("Get-PoolEntitlement", "Pool_id", "dev", "Sid", "S-1-5-21-100-2001")]
        [InlineData("Get-ConnectionBroker", "Broker_id", "ss1", "broker", "ss1")]
        [InlineData("Get-DesktopVM", "Name", "dev-01", "Name", "dev-01")]
        [InlineData("Get-RemoteSession", "Protocol", "rdp", "session", "session-2")]
        [InlineData("Get-DesktopPhysicalMachine", "OS", "Win*", "pm", "pm-1")]
        [InlineData("Get-TerminalServer", "OS", "*2003", "pm", "ts-2")]
        [InlineData("Get-ProfileDisk", "Status", "unattached", "disk", "disk-bob")]
        [InlineData("Get-Monitor", "Monitor", "virtual*", "fullName", "vc1-monitor")]
        public void GetGoesOnAfterAPipedFilterMatchesNothing(string get, string parameter, string value, string property, string expected)
        {
            // Pipes two objects: the first carries 'nomatch' and the second the matching value.
            // For the Get-Pool row the script becomes two objects with Pool_id set to 'nomatch'
            // and 'dev', piped to Get-Pool, and the output must be "dev".
            Assert.Equal(expected, Values("[pscustomobject]@{ " + parameter + " = 'nomatch' }, [pscustomobject]@{ " + parameter + " = '" + value + "' } | " + get, property));
            // Exactly one error is expected, for the first object; output is still produced for
            // the second, so the miss does not end the pipeline.
            Assert.Equal(new[] { "No output object matching the " + parameter + " parameter" }, Errors);
        }

        [Fact]
        public void GetGlobalSettingAndGetLicenseShowTheirValues()
        {
            // Assert.Single fails on zero or several objects. Settings values are compared as
            // strings.
            PSObject setting = Assert.Single(Run("Get-GlobalSetting"));
            Assert.Equal("600", setting.Properties["SessionTimeout"].Value);
            Assert.Equal("60", setting.Properties["WidgetPolling"].Value);
            PSObject license = Assert.Single(Run("Get-License"));
            // License property names contain spaces, so they are read through the Properties
            // indexer.
            Assert.Equal("2027-06-30", license.Properties["Expiry Date"].Value);
            Assert.Equal("true", license.Properties["View Composer Enabled"].Value);
        }

        [Theory]
        [InlineData("Get-User -IncludeGroup $false", "Name", "alice,albert")]
        [InlineData("Get-User -IncludeUser $false", "Name", "developers")]
        [InlineData("Get-DesktopVM -PoolType Manual", "Name", "spare-01")]
        [InlineData("Get-DesktopVM -Name dev-01 -getNetworkLabel $true", "NetworkLabel", "Dev Network")]
        [InlineData("Get-DesktopVM -Name dev-01", "NetworkLabel", "")]
        public void StandInFiltersGetRequests(string script, string property, string expected)
        {
            // An empty expectation passes whether the property is missing or empty: the
            // null-conditional yields null and string.Join writes null as nothing.
            Assert.Equal(expected, Values(script, property));
        }

        [Theory]
        [InlineData("Get-ViewVC -Name nomatch*", "No output object matching the Name parameter")]
        [InlineData("Get-Pool -Pool_id sales -Enabled false", "No output object matching the parameters")]
        [InlineData("Get-EventReport -ViewName nosuch", "Unknown event report 'nosuch'")]
        public void GetReportsWhatItCannotList(string script, string error)
        {
            // A refused listing must produce no output objects. Only the first error message is
            // compared.
            Assert.Empty(Run(script));
            Assert.Equal(error, Errors[0]);
        }

        [Fact]
        public void WithoutAnInventoryTheServerCannotBeReached()
        {
            // Overrides the variable the base constructor set, pointing it at a file that does not
            // exist. The process-wide variable is reset by the next test's constructor, and
            // Dispose still deletes the real copy.
            Environment.SetEnvironmentVariable("VIEW_SERVER_INVENTORY", InventoryPath + ".missing");
            Assert.Empty(Run("Get-Pool"));
            Assert.Equal(new[] { "View Server connect FAILED" }, Errors);
        }
    }
}

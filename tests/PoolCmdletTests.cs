/*
 * Tests for the cmdlets that change the inventory: adding, updating and removing vCenters, making
 * each pool type, bulk pool updates, pool removal, network label spec export, and refused
 * requests. Each change is read back through the Get cmdlets, so every check covers both the write
 * and the read path. Every test starts from the same sample copy, so expected lists such as the
 * existing vCenters and pools follow from that file. Refusals go through AssertRefused, which also
 * requires the inventory file to match the original sample text exactly.
 */
using System.IO;
using System.Linq;
using System.Management.Automation;
using Xunit;

namespace evteto.view.powershell.tests
{
    public class PoolCmdletTests : Inventory
    {
        [Fact]
        public void AddViewVCAddsByServerNameOrByName()
        {
            // Covers both ways of naming the server, -ServerName and -Name, in one script, so the
            // Errors check below covers both.
            Run("Add-ViewVC -ServerName vc3.example.com -Username admin; Add-ViewVC -Name vc4.example.com");
            Assert.Empty(Errors);
            Assert.Equal("vc1.example.com,vc2.example.com,vc3.example.com,vc4.example.com", Values("Get-ViewVC", "ServerName"));
            // The piped objects bind by their Name property, and the one -Username value is
            // applied to each of them.
            Run("'vc5.example.com', 'vc6.example.com' | ForEach-Object { [pscustomobject]@{ Name = $_ } } | Add-ViewVC -Username admin");
            // -Name takes several wildcard patterns at once.
            Assert.Equal("admin,admin", Values("Get-ViewVC -Name vc5*,vc6*", "Username"));
        }

        [Fact]
        public void UpdateViewVCChangesTheServer()
        {
            // Only the second server changes; the first display name is still the one from the
            // sample.
            Run("Update-ViewVC -Vc_id vc2.example.com -DisplayName 'Spare vCenter'");
            Assert.Equal("Main vCenter,Spare vCenter", Values("Get-ViewVC", "DisplayName"));
            // Piping every listed server applies the update to each of them.
            Run("Get-ViewVC | Update-ViewVC -Description shared");
            Assert.Equal("shared,shared", Values("Get-ViewVC", "Description"));
        }

        [Fact]
        public void RemoveViewVCRemovesGivenAndPipedServers()
        {
            Run("Remove-ViewVC -Vc_id vc1.example.com");
            Assert.Equal("vc2.example.com", Values("Get-ViewVC", "vc"));
            // vc5 is added before the piped removal, so it is the only server left.
            Run("Add-ViewVC -Name vc5.example.com; Get-ViewVC -Name vc2* | Remove-ViewVC");
            Assert.Equal("vc5.example.com", Values("Get-ViewVC", "vc"));
        }

        /// <summary>
        /// Each row gives the add script, the expected PoolType, Enabled, Protocol and VcServerName
        /// joined by commas, and an optional machine query with its expected names. A missing value
        /// joins as empty, as in "TerminalServerPool,true,,". Passing -Disabled $true shows up as
        /// Enabled false.
        /// </summary>
        [Theory]
        [InlineData("Add-AutomaticPool -Pool_id p -Vc_id vc1.example.com -DefaultProtocol PCOIP -Disabled $true",
                    "AutomaticPool,false,PCOIP,vc1.example.com", null, null)]
        [InlineData("Add-AutomaticLinkedClonePool -Pool_id p -Vc_id vc2.example.com -DefaultProtocol RDP",
                    "AutomaticLinkedClonePool,true,RDP,vc2.example.com", null, null)]
        [InlineData("Get-DesktopVM -Name dev-02,spare-01 | Add-ManualPool -Pool_id p -Vc_id vc1.example.com -Vm_id_list vm-101 -DefaultProtocol RDP",
                    "ManualPool,true,RDP,vc1.example.com", "Get-DesktopVM -Pool_id p -IsInPool true", "sales-01,dev-02,spare-01")]
        [InlineData("Add-ManualUnmanagedPool -Pool_id p -Pm_id_list 'pm-1;pm-2' -DefaultProtocol PCOIP",
                    "ManualUnmanagedPool,true,PCOIP,", "Get-DesktopPhysicalMachine | Where-Object Pool_id -eq p", "Desk PC 1,Desk PC 2")]
        [InlineData("Get-TerminalServer -OS *2003 | Add-TerminalServerPool -Pool_id p -Disabled $false",
                    "TerminalServerPool,true,,", "Get-TerminalServer | Where-Object Pool_id -eq p", "TS 2")]
        public void AddPoolMakesThePoolWithItsMachines(string add, string pool, string machines, string machineNames)
        {
            Run(add);
            Assert.Empty(Errors);
            // Every row uses the pool id p, so exactly one such pool must exist after the add.
            PSObject made = Assert.Single(Run("Get-Pool -Pool_id p"));
            Assert.Equal(pool, string.Join(",", new[] { "PoolType", "Enabled", "Protocol", "VcServerName" }.Select(p => made.Properties[p]?.Value)));
            if (machines != null) {
                // VM queries are compared by Name, while physical machines and terminal servers
                // are compared by DisplayName; the choice depends on how the query script starts.
                // In the ManualPool row three names are expected: the two piped VMs plus one more,
                // so the list parameter and the pipe add their machines together.
                Assert.Equal(machineNames, Values(machines, machines.StartsWith("Get-DesktopVM") ? "Name" : "DisplayName"));
            }
        }

        /// <summary>
        /// Each row pipes every pool of one type into its update cmdlet. "new,new" expects two
        /// pools of that type, so rows that add only one pool rely on the sample already holding
        /// one of that type.
        /// </summary>
        [Theory]
        [InlineData("Add-AutomaticPool -Pool_id a1; Add-AutomaticPool -Pool_id a2; Get-Pool -PoolType AutomaticPool | Update-AutomaticPool -Description new", "AutomaticPool", "new,new")]
        [InlineData("Add-AutomaticLinkedClonePool -Pool_id l2; Get-Pool -PoolType AutomaticLinkedClonePool | Update-AutomaticLinkedClonePool -Description new", "AutomaticLinkedClonePool", "new,new")]
        [InlineData("Add-ManualPool -Pool_id m2; Get-Pool -PoolType ManualPool | Update-ManualPool -Description new", "ManualPool", "new,new")]
        [InlineData("Add-ManualUnmanagedPool -Pool_id u1; Add-ManualUnmanagedPool -Pool_id u2; Get-Pool -PoolType ManualUnmanagedPool | Update-ManualUnmanagedPool -Description new", "ManualUnmanagedPool", "new,new")]
        [InlineData("Add-TerminalServerPool -Pool_id t2; Get-Pool -PoolType TerminalServerPool | Update-TerminalServerPool -Description new", "TerminalServerPool", "new,new")]
        public void UpdatePoolChangesEveryGivenPool(string update, string kind, string descriptions)
        {
            Run(update);
            Assert.Empty(Errors);
            Assert.Equal(descriptions, Values("Get-Pool -PoolType " + kind, "Description"));
        }

        /// <summary>
        /// The first row passes no options; the second asks for the VMs to be deleted and the
        /// sessions ended.
        /// </summary>
        [Theory]
        [InlineData("", "dev-01,dev-02", "session-1,session-2")]
        [InlineData("-DeleteFromDisk $true -TerminateSession $true", "", "session-1")]
        public void RemovePoolRemovesThePoolAndWhatIsAskedOfItsVMsAndSessions(string options, string leftVMs, string sessions)
        {
            Run("Get-Pool -Pool_id dev | Remove-Pool " + options);
            Assert.Equal("sales,apps", Values("Get-Pool", "pool"));
            // Without options, the dev VMs remain but belong to no pool; with -DeleteFromDisk none
            // of them are listed.
            Assert.Equal(leftVMs, Values("Get-DesktopVM -Name dev-* -IsInPool false", "Name"));
            Assert.Equal(sessions, Values("Get-RemoteSession", "session"));
        }

        [Theory]
        [InlineData("Export-NetworkLabelSpecForFullClone -TemplatePath /dc/vm/template", "Add-AutomaticPool")]
        [InlineData("Export-NetworkLabelSpecForLinkedClone -ParentVmPath /dc/vm/gold", "Add-AutomaticLinkedClonePool")]
        public void ExportedSpecIsTakenByANewPool(string export, string add)
        {
            // The spec file sits next to this test's inventory copy, so names do not clash between
            // tests.
            string spec = InventoryPath + ".spec";
            // Export and add run in one script, so the add reads the file the export has just
            // written. With a limit of 10, each label found on the cluster is written as one line
            // of the form label=10.
            Run("Get-ViewVC | " + export + " -ClusterPath /dc/host/cluster1 -MaxVMsPerNetworkLabel 10 -NetworkLabelConfigFile " + spec +
                "; " + add + " -Pool_id p -Vc_id vc1.example.com -NetworkLabelConfigFile " + spec);
            Assert.Empty(Errors);
            Assert.Equal(new[] { "VM Network=10", "Dev Network=10" }, File.ReadAllLines(spec));
            // The new pool records the path of the spec it was given.
            Assert.Equal(spec, Values("Get-Pool -Pool_id p", "NetworkLabelConfigFile"));
            File.Delete(spec);
        }

        [Fact]
        public void ExportOnAClusterWithoutLabelsWarnsOrFails()
        {
            string spec = InventoryPath + ".spec";
            // Without -FailIfNoNetworkFound an empty cluster only raises a warning; any file
            // written is deleted before the second run.
            Run("Export-NetworkLabelSpecForFullClone -Vc_id vc1.example.com -ClusterPath /dc/host/empty -NetworkLabelConfigFile " + spec);
            Assert.Equal(new[] { "No network label found on cluster '/dc/host/empty'" }, Warnings);
            File.Delete(spec);
            // With the flag set, the same case becomes an error and no file is left behind.
            Run("Export-NetworkLabelSpecForFullClone -Vc_id vc1.example.com -ClusterPath /dc/host/empty -FailIfNoNetworkFound $true -NetworkLabelConfigFile " + spec);
            Assert.Equal(new[] { "No network label found on cluster '/dc/host/empty'" }, Errors);
            Assert.False(File.Exists(spec));
        }

        /// <summary>
        /// Rows cover length limits, numeric parameters, duplicate and unknown ids, and a pool type
        /// mismatch. The PowerShell expression ('p' * 65) repeats the character 65 times, one more
        /// than the limit the error implies.
        /// </summary>
        [Theory]
        [InlineData("Add-AutomaticPool -Pool_id ('p' * 65)", "Parameter 'Pool_id' exceeds the specified maximum length.")]
        [InlineData("Add-ManualPool -Pool_id p -Description ('d' * 1025)", "Parameter 'Description' exceeds the specified maximum length.")]
        [InlineData("Add-AutomaticLinkedClonePool -Pool_id p -DisplayName ('d' * 257)", "Parameter 'DisplayName' exceeds the specified maximum length.")]
        [InlineData("Add-AutomaticPool -Pool_id p -MinimumCount two", "Parameter 'MinimumCount=two' contains non-numeric characters")]
        [InlineData("Add-ViewVC -ServerName vc9.example.com -Port https", "Parameter 'Port=https' contains non-numeric characters")]
        [InlineData("Export-NetworkLabelSpecForFullClone -Vc_id vc1.example.com -ClusterPath /dc/host/cluster1 -MaxVMsPerNetworkLabel many -NetworkLabelConfigFile x.spec", "Parameter 'MaxVMsPerNetworkLabel=many' contains non-numeric characters")]
        [InlineData("Add-ManualPool -Pool_id sales", "Pool 'sales' already exists")]
        [InlineData("Update-ManualPool -Pool_id nosuch -Description x", "Unknown pool 'nosuch'")]
        [InlineData("Add-AutomaticPool -Pool_id p -Vc_id nosuch", "Unknown vCenter 'nosuch'")]
        [InlineData("Update-AutomaticPool -Pool_id sales -Description x", "Pool 'sales' is a ManualPool, not a AutomaticPool")]
        public void RefusedRequestsChangeNothing(string script, string error)
        {
            AssertRefused(script, error);
            // x.spec is a relative path; the refused export row must not create it in the current
            // directory.
            Assert.False(File.Exists("x.spec"));
        }
    }
}

/*
 * Runs the desktop, entitlement, session, broker, global-setting and license cmdlets as PowerShell
 * scripts against the inventory that Inventory sets up. Each test then reads the changed state
 * back through Get cmdlets and checks the refusal texts gathered in Errors. Expected strings list
 * a field of every matching entry in inventory order, joined by commas. A refused request is
 * reported as an error and is not saved, so it leaves the inventory as it was.
 */
using System.Management.Automation;
using Xunit;

namespace evteto.view.powershell.tests
{
    public class DesktopCmdletTests : Inventory
    {
        [Fact]
        public void AddPoolEntitlementEntitlesEveryPipedSid()
        {
            // Get-User matches users whose name starts with "al", ignoring case. Every piped SID
            // goes into one command, so its totals come back as a single object. An SID that is
            // already entitled to the pool is neither added again nor counted, which is why two
            // are added while three SIDs end up listed.
            PSObject result = Assert.Single(Run("Get-User -Name al | Add-PoolEntitlement -Pool_id dev"));
            Assert.Equal("2", result.Properties["EntitlementsAdded"].Value);
            Assert.Equal("S-1-5-21-100-2001,S-1-5-21-100-1001,S-1-5-21-100-1002", Values("Get-PoolEntitlement dev", "Sid"));
        }

        [Fact]
        public void RemovePoolEntitlementKeepsThePoolsLastUnlessForced()
        {
            // Sales has only this one entitlement, so without ForceRemove the removal is refused
            // and EntitlementsRemoved stays 0.
            Assert.Equal("0", Values("Remove-PoolEntitlement -Pool_id sales -Sid S-1-5-21-100-1001", "EntitlementsRemoved"));
            Assert.Equal(new[] { "Removing the last entitlement of pool 'sales' needs ForceRemove" }, Errors);
            Assert.Equal("1", Values("Remove-PoolEntitlement -Pool_id sales -Sid S-1-5-21-100-1001 -ForceRemove $true", "EntitlementsRemoved"));
            // With no pool given, every entitlement is listed, and only the one in another pool is
            // left.
            Assert.Equal("S-1-5-21-100-2001", Values("Get-PoolEntitlement", "Sid"));
        }

        [Fact]
        public void UpdateUserOwnershipAssignsTheDesktop()
        {
            // UpdateUserOwnership writes the SID into UserSid of each piped VM, which must belong
            // to a pool.
            Run("Get-DesktopVM -Name dev-0* | Update-UserOwnership -Sid S-1-5-21-100-1001");
            Assert.Equal("S-1-5-21-100-1001,S-1-5-21-100-1001", Values("Get-DesktopVM -Name dev-0*", "UserSid"));
        }

        [Fact]
        public void RemoveUserOwnershipFreesTheDesktop()
        {
            // RemoveUserOwnership drops the UserSid field altogether, so sales-01, which is
            // vm-101, reports it empty.
            Run("Update-UserOwnership -Machine_id vm-101 -Sid S-1-5-21-100-1001; Remove-UserOwnership vm-101");
            Assert.Empty(Errors);
            Assert.Equal("", Values("Get-DesktopVM -Name sales-01", "UserSid"));
        }

        [Fact]
        public void SendVMResetIsAcceptedForAKnownVM()
        {
            Run("Get-DesktopVM -Name sales-01 | Send-VMReset");
            Assert.Empty(Errors);
            // The unknown VM's refusal arrives as a non-terminating error, so SilentlyContinue
            // lets the script go on while -ErrorVariable still captures the record.
            Assert.Equal("PowershellService::SendVMReset Batch Error.,evteto.view.powershell.cmdlets.SendVMReset",
                Values("Send-VMReset -Machine_id vm-999 -ErrorVariable e -ErrorAction SilentlyContinue; $e[0]", "FullyQualifiedErrorId"));
        }

        [Theory]
        [InlineData("Send-LinkedCloneRefresh", "refresh")]
        [InlineData("Send-LinkedCloneRecompose -ParentVmPath /dc/vm/gold2 -ParentSnapshotPath /gold2/snap", "resync")]
        [InlineData("Send-LinkedCloneRebalance", "rebalance")]
        public void LinkedCloneOperationIsScheduledOnEveryPipedVM(string operation, string task)
        {
            Run("Get-DesktopVM -Pool_id dev | " + operation);
            Assert.Empty(Errors);
            // Refresh, recompose and rebalance store the ComposerTask values refresh, resync and
            // rebalance. Both dev VMs are linked clones, so each one gets the task.
            Assert.Equal("dev-01,dev-02", Values("Get-DesktopVM -ComposerTask " + task, "Name"));
        }

        [Fact]
        public void RecomposeCountsTheVMsItLeavesUnchanged()
        {
            // Both VMs are sent under one command. sales-01 is not a linked clone, so it counts as
            // unchanged and is refused, while dev-01 counts as one to recompose.
            PSObject result = Assert.Single(Run("Get-DesktopVM -Name sales-01,dev-01 | Send-LinkedCloneRecompose -ParentVmPath /dc/vm/gold2"));
            Assert.Equal("1", result.Properties["VmsToRecompose"].Value);
            Assert.Equal("1", result.Properties["VmsUnchanged"].Value);
            Assert.Equal(new[] { "VM 'vm-101' is not a linked clone" }, Errors);
            // The ParentVmPath is copied onto a VM only for a recompose, and only when the request
            // gives it.
            Assert.Equal("/dc/vm/gold2", Values("Get-DesktopVM -ComposerTask resync", "ParentVmPath"));
        }

        [Fact]
        public void SendSessionDisconnectDisconnectsTheSession()
        {
            Run("Send-SessionDisconnect session-1");
            // A disconnect only sets State to Disconnected; the session stays in place, so both
            // sessions are still listed in their original order.
            Assert.Equal("Disconnected,Connected", Values("Get-RemoteSession", "State"));
        }

        [Fact]
        public void SendSessionLogoffEndsTheSession()
        {
            Run("Get-RemoteSession -Pool_id sales | Send-SessionLogoff");
            // A logoff deletes the session entry, so after the sales sessions are logged off only
            // session-2 is left.
            Assert.Equal("session-2", Values("Get-RemoteSession", "session"));
        }

        [Fact]
        public void UpdateConnectionBrokerChangesTheBroker()
        {
            // Only cs1 changes here; the second broker keeps its own ExternalUrl. $true arrives as
            // the string "true".
            Run("Update-ConnectionBroker -Broker_id cs1 -ExternalUrl https://new.example.com -DirectConnect $true");
            Assert.Equal("https://new.example.com,https://dmz.example.com", Values("Get-ConnectionBroker", "ExternalUrl"));
            Assert.Equal("true,true", Values("Get-ConnectionBroker", "DirectConnect"));
            // Piping both brokers sends each one's Broker_id, so both take the new URL.
            Run("Get-ConnectionBroker | Update-ConnectionBroker -ExternalUrl https://all.example.com");
            Assert.Equal("https://all.example.com,https://all.example.com", Values("Get-ConnectionBroker", "ExternalUrl"));
        }

        [Fact]
        public void UpdateGlobalSettingChangesTheSettings()
        {
            // The values are merged into the GlobalSetting section, and Get-GlobalSetting returns
            // its plain values.
            Run("Update-GlobalSetting -SessionTimeout 900 -PreLoginMessage Welcome");
            Assert.Equal("900", Values("Get-GlobalSetting", "SessionTimeout"));
            Assert.Equal("Welcome", Values("Get-GlobalSetting", "PreLoginMessage"));
        }

        [Fact]
        public void SetLicenseIsRefusedAndTheLicenseStays()
        {
            // The service refuses every SetLicense request, and a refusal skips the save, so the
            // license keeps its Expiry Date.
            Run("Set-License -Key AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
            Assert.Equal(new[] { "The license key is not valid." }, Errors);
            Assert.Equal("2027-06-30", Values("Get-License", "Expiry Date"));
        }

        [Theory]
        [InlineData("Update-GlobalSetting -ForcedLogoffAfter soon", "Parameter 'ForcedLogoffAfter=soon' contains non-numeric characters")]
        [InlineData("Update-GlobalSetting -SessionTimeout 900 -WidgetPolling often", "Parameter 'WidgetPolling=often' contains non-numeric characters")]
        [InlineData("Update-ConnectionBroker -Broker_id cs1 -PcoipBandwidthLimit fast", "Parameter 'PcoipBandwidthLimit=fast' contains non-numeric characters")]
        [InlineData("Add-PoolEntitlement -Pool_id ('p' * 65) -Sid S-1-5-21-100-1001 | Out-Null", "Parameter 'Pool_id' exceeds the specified maximum length.")]
        [InlineData("Send-VMReset -Machine_id vm-999", "Unknown VM 'vm-999'")]
        [InlineData("Update-UserOwnership -Machine_id vm-999 -Sid S-1-5-21-100-1001", "Unknown VM 'vm-999'")]
        [InlineData("Send-LinkedCloneRefresh -Machine_id vm-999 | Out-Null", "Unknown VM 'vm-999'")]
        [InlineData("Update-UserOwnership -Machine_id vm-301 -Sid S-1-5-21-100-1001", "VM 'vm-301' is in no pool")]
        [InlineData("Send-SessionLogoff session-9", "Unknown session 'session-9'")]
        [InlineData("Update-ConnectionBroker -Broker_id cs9 -DirectConnect $true", "Unknown broker 'cs9'")]
        public void RefusedRequestsChangeNothing(string script, string error)
        {
            // Refusals such as "Unknown VM", "Unknown session" and "Unknown broker" come from the
            // service's lookup by id. vm-301 exists but has no Pool_id, so taking ownership of it
            // is refused.
            AssertRefused(script, error);
        }
    }
}

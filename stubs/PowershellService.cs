// Stand-in for the View Connection Server's PowershellService, which can't be had (the Connection
// Server commands vCenter and desktops). It keeps the inventory in the JSON file that mfw hands it,
// reads it for each request and answers each request hint from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace evteto.view.mfw
{
    internal static class PowershellService
    {
        // Get hints answered with a whole inventory section: hint, section, reply key.
        private static readonly string[][] SectionReplies = {
            new[] { "GetViewVC", "Vc", "Vc" },
            new[] { "GetComposerDomain", "Domain", "Domain" },
            new[] { "GetPool", "Pool", "Pool" },
            new[] { "GetPoolEntitlement", "Entitlement", "Entitlement" },
            new[] { "GetConnectionBroker", "Broker", "Broker" },
            new[] { "GetRemoteSession", "Session", "Session" },
            new[] { "GetDesktopPhysicalMachine", "Pm", "Pm" },
            new[] { "GetTerminalServer", "TerminalServer", "Pm" },
            new[] { "GetProfileDisk", "Profiledisk", "Profiledisk" },
            new[] { "GetEventReportList", "Report", "Report" },
        };

        // One command's parameters and totals, kept under its __CMDLET-ID__.
        private class Command
        {
            internal readonly PropertyBag Params = new PropertyBag();
            internal readonly HashSet<string> Pools = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            internal readonly Dictionary<string, int> Totals = new Dictionary<string, int> {
                { "EntitlementsAdded", 0 }, { "EntitlementsRemoved", 0 }, { "VmsToRecompose", 0 }, { "VmsUnchanged", 0 },
            };
        }

        private static readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();

        internal static mfw.MsgSendResult Handle(string path, string hint, PropertyBag request, PropertyBag response)
        {
            try {
                PropertyBag inventory = Load(path);
                if (Get(inventory, hint, request, response)) {
                    return mfw.MsgSendResult.OK;
                }
                Command command = null;
                string cmdletId = request.get("__CMDLET-ID__");
                if (cmdletId != null) {
                    if (!Commands.TryGetValue(cmdletId, out command)) {
                        Commands[cmdletId] = command = new Command();
                    }
                    if (request.get("__CMDLET-END__") == "true") {
                        Commands.Remove(cmdletId);
                        foreach (KeyValuePair<string, int> total in command.Totals) {
                            response.addInt(total.Key, total.Value);
                        }
                        return mfw.MsgSendResult.OK;
                    }
                    Merge(command.Params, request);
                    request = command.Params;
                }
                string refusal;
                if (!Change(inventory, hint, request, command, response, out refusal)) {
                    response.errorText = "unknown request " + hint;
                    return mfw.MsgSendResult.ErrFAILED;
                }
                if (refusal != null) {
                    response.add("__NTError", refusal);
                } else {
                    Save(path, inventory);
                }
                return mfw.MsgSendResult.OK;
            } catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException) {
                response.errorText = "cannot use the inventory " + path + ": " + e.Message;
                return mfw.MsgSendResult.ErrFAILED;
            }
        }

        // Answers a Get request; false for any other hint.
        private static bool Get(PropertyBag inventory, string hint, PropertyBag request, PropertyBag response)
        {
            foreach (string[] reply in SectionReplies) {
                if (reply[0] == hint) {
                    response.addBag(reply[2], Section(inventory, reply[1]));
                    return true;
                }
            }

            switch (hint) {
            case "GetMonitor":
                PropertyBag monitors = Section(inventory, "Monitor");
                for (int i = 0; i < monitors.size(); i++) {
                    if (monitors.isBag(i)) {
                        response.addBag(monitors.getName(i), monitors.getBag(i));
                    }
                }
                break;
            case "GetGlobalSetting":
            case "GetLicense":
                PropertyBag values = Section(inventory, hint.Substring(3));
                for (int i = 0; i < values.size(); i++) {
                    if (!values.isBag(i)) {
                        response.add(values.getName(i), values.get(i));
                    }
                }
                break;
            case "GetUser":
                response.addBag("User", GetUser(Section(inventory, "User"), request));
                break;
            case "GetDesktopVM":
                response.addBag("Vm", GetDesktopVM(Section(inventory, "Vm"), request));
                break;
            case "GetEventReport":
                response.addBag("Report-Result", GetEventReport(Section(inventory, "Report"), request, response));
                break;
            default:
                return false;
            }
            return true;
        }

        private static PropertyBag GetUser(PropertyBag users, PropertyBag request)
        {
            string name = request.get("Name");
            string domain = request.get("Domain");
            PropertyBag result = new PropertyBag();
            for (int i = 0; i < users.size(); i++) {
                PropertyBag user = users.getBag(i);
                if (user == null) {
                    continue;
                }
                bool group = user.get("Group") == "true";
                if (request.get(group ? "IncludeGroup" : "IncludeUser") == "false") {
                    continue;
                }
                if (name != null && !(user.get("Name") ?? "").StartsWith(name, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                if (domain != null && !string.Equals(user.get("Domain"), domain, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                result.addBag(users.getName(i), user);
            }
            return result;
        }

        private static PropertyBag GetDesktopVM(PropertyBag vms, PropertyBag request)
        {
            bool unpooledOnly = request.get("PoolType") != null;
            bool withLabels = request.get("getNetworkLabel") == "true";
            PropertyBag result = new PropertyBag();
            for (int i = 0; i < vms.size(); i++) {
                PropertyBag vm = vms.getBag(i);
                if (vm == null || (unpooledOnly && vm.get("IsInPool") == "true")) {
                    continue;
                }
                PropertyBag copy = Copy(vm);
                if (!withLabels) {
                    copy.removeAll("NetworkLabel");
                }
                result.addBag(vms.getName(i), copy);
            }
            return result;
        }

        private static PropertyBag GetEventReport(PropertyBag reports, PropertyBag request, PropertyBag response)
        {
            PropertyBag result = new PropertyBag();
            string viewName = request.get("ViewName");
            PropertyBag report = viewName == null ? null : reports.getBag(viewName);
            if (report == null) {
                response.add("__NTError", "Unknown event report '" + viewName + "'");
                return result;
            }
            PropertyBag events = report.getBag("Event") ?? new PropertyBag();
            string start = request.get("StartDate");
            string end = request.get("EndDate");
            for (int i = 0; i < events.size(); i++) {
                PropertyBag ev = events.getBag(i);
                string time = ev == null ? null : ev.get("Time");
                if (time == null || (start != null && string.CompareOrdinal(time, start) < 0) ||
                    (end != null && string.CompareOrdinal(time, end) > 0)) {
                    continue;
                }
                result.addBag(events.getName(i), ev);
            }
            return result;
        }

        // Carries out a request that changes the inventory, or gives the reason it is refused; false for an unknown hint.
        private static bool Change(PropertyBag inventory, string hint, PropertyBag request, Command command, PropertyBag response, out string refusal)
        {
            refusal = null;
            switch (hint) {
            case "AddViewVC":
                refusal = AddViewVC(Section(inventory, "Vc"), request);
                break;
            case "UpdateViewVC":
                Merge(Find(inventory, "Vc", request.get("Vc_id") ?? request.get("ServerName") ?? request.get("Name"), "vCenter", out refusal), request);
                break;
            case "RemoveViewVC":
                if (Find(inventory, "Vc", request.get("Vc_id") ?? request.get("Name"), "vCenter", out refusal) != null) {
                    Section(inventory, "Vc").removeAll(request.get("Vc_id") ?? request.get("Name"));
                }
                break;
            case "AddAutomaticPool":
            case "AddAutomaticLinkedClonePool":
            case "AddManualPool":
            case "AddManualUnmanagedPool":
            case "AddTerminalServerPool":
                refusal = AddPool(inventory, hint.Substring(3), request, command);
                break;
            case "UpdateAutomaticPool":
            case "UpdateAutomaticLinkedClonePool":
            case "UpdateManualPool":
            case "UpdateManualUnmanagedPool":
            case "UpdateTerminalServerPool":
                PropertyBag pool = Find(inventory, "Pool", request.get("Pool_id"), "pool", out refusal);
                if (pool != null && pool.get("PoolType") != hint.Substring(6)) {
                    refusal = "Pool '" + request.get("Pool_id") + "' is a " + pool.get("PoolType") + ", not a " + hint.Substring(6);
                } else if (pool != null) {
                    Merge(pool, request);
                    Derive(inventory, pool);
                }
                break;
            case "RemovePool":
                refusal = RemovePool(inventory, request);
                break;
            case "ExportNetworkLabelSpecForFullClone":
            case "ExportNetworkLabelSpecForLinkedClone":
                refusal = ExportNetworkLabelSpec(inventory, request, response);
                break;
            case "AddPoolEntitlement":
            case "RemovePoolEntitlement":
                refusal = Entitle(inventory, hint == "AddPoolEntitlement", request, command);
                break;
            case "UpdateUserOwnership":
            case "RemoveUserOwnership":
            case "SendVMReset":
            case "SendLinkedCloneRefresh":
            case "SendLinkedCloneRecompose":
            case "SendLinkedCloneRebalance":
                PropertyBag vm = Find(inventory, "Vm", request.get("Machine_id") ?? request.get("Id"), "VM", out refusal);
                if (vm != null) {
                    refusal = ChangeVM(vm, hint, request, command);
                }
                break;
            case "SendSessionDisconnect":
                Find(inventory, "Session", request.get("Session_id"), "session", out refusal)?.set("State", "Disconnected");
                break;
            case "SendSessionLogoff":
                if (Find(inventory, "Session", request.get("Session_id"), "session", out refusal) != null) {
                    Section(inventory, "Session").removeAll(request.get("Session_id"));
                }
                break;
            case "UpdateConnectionBroker":
                Merge(Find(inventory, "Broker", request.get("Broker_id"), "broker", out refusal), request);
                break;
            case "UpdateGlobalSetting":
                Merge(Section(inventory, "GlobalSetting"), request);
                break;
            case "SetLicense":
                refusal = "The license key is not valid.";
                break;
            default:
                return false;
            }
            return true;
        }

        private static string Entitle(PropertyBag inventory, bool add, PropertyBag request, Command command)
        {
            string pool = request.get("Pool_id");
            string sid = request.get("Sid");
            string refusal;
            if (Find(inventory, "Pool", pool, "pool", out refusal) == null) {
                return refusal;
            }
            if (sid == null) {
                return "Sid must be provided";
            }
            PropertyBag entitlements = Section(inventory, "Entitlement");
            string name = pool + "/" + sid;
            if (add && entitlements.getBag(name) == null) {
                PropertyBag entitlement = new PropertyBag();
                entitlement.add("Pool_id", pool);
                entitlement.add("Sid", sid);
                entitlements.addBag(name, entitlement);
                Count(command, "EntitlementsAdded");
            } else if (!add) {
                if (entitlements.getBag(name) == null) {
                    return "'" + sid + "' is not entitled to pool '" + pool + "'";
                }
                if (Where(entitlements, "Pool_id", pool).Count == 1 && request.get("ForceRemove") != "true") {
                    return "Removing the last entitlement of pool '" + pool + "' needs ForceRemove";
                }
                entitlements.removeAll(name);
                Count(command, "EntitlementsRemoved");
            }
            return null;
        }

        private static string ChangeVM(PropertyBag vm, string hint, PropertyBag request, Command command)
        {
            string name = "VM '" + vm.get("Machine_id") + "'";
            switch (hint) {
            case "UpdateUserOwnership":
                if (vm.get("Pool_id") == null) {
                    return name + " is in no pool";
                }
                if (request.get("Sid") == null) {
                    return "Sid must be provided";
                }
                vm.set("UserSid", request.get("Sid"));
                break;
            case "RemoveUserOwnership":
                vm.removeAll("UserSid");
                break;
            case "SendVMReset":
                break;
            default:
                if (vm.get("IsLinkedClone") != "true") {
                    Count(command, "VmsUnchanged");
                    return name + " is not a linked clone";
                }
                Count(command, "VmsToRecompose");
                vm.set("ComposerTask", hint == "SendLinkedCloneRefresh" ? "refresh" : hint == "SendLinkedCloneRecompose" ? "resync" : "rebalance");
                foreach (string path in hint == "SendLinkedCloneRecompose" ? new[] { "ParentVmPath", "ParentSnapshotPath" } : new string[0]) {
                    if (request.get(path) != null) {
                        vm.set(path, request.get(path));
                    }
                }
                break;
            }
            return null;
        }

        private static void Count(Command command, string total)
        {
            if (command != null) {
                command.Totals[total]++;
            }
        }

        private static string AddViewVC(PropertyBag vcs, PropertyBag request)
        {
            string name = request.get("ServerName") ?? request.get("Name");
            if (name == null) {
                return "One of ServerName or Name must be provided";
            }
            if (vcs.getBag(name) != null) {
                return "vCenter '" + name + "' already exists";
            }
            PropertyBag vc = new PropertyBag();
            vc.add("Vc_id", name);
            Merge(vc, request);
            vc.set("ServerName", name);
            vcs.addBag(name, vc);
            return null;
        }

        private static string AddPool(PropertyBag inventory, string kind, PropertyBag request, Command command)
        {
            string id = request.get("Pool_id");
            if (id == null) {
                return "Pool_id must be provided";
            }
            PropertyBag pool = Section(inventory, "Pool").getBag(id);
            if (pool != null && (command == null || !command.Pools.Contains(id))) {
                return "Pool '" + id + "' already exists";
            }
            string refusal;
            if (request.get("Vc_id") != null && Find(inventory, "Vc", request.get("Vc_id"), "vCenter", out refusal) == null) {
                return refusal;
            }
            string file = request.get("NetworkLabelConfigFile");
            if (file != null && !File.Exists(file)) {
                return "Network label configuration file '" + file + "' not found";
            }
            bool vms = kind == "ManualPool";
            string machineSection = vms ? "Vm" : kind == "ManualUnmanagedPool" ? "Pm" : kind == "TerminalServerPool" ? "TerminalServer" : null;
            List<PropertyBag> machines = new List<PropertyBag>();
            if (machineSection != null) {
                string ids = request.get(vms ? "Id" : "Pm_id") + ";" + request.get(vms ? "Vm_id_list" : "Pm_id_list");
                foreach (string machineId in ids.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
                    machines.Add(Find(inventory, machineSection, machineId, vms ? "VM" : "machine", out refusal));
                    if (refusal != null) {
                        return refusal;
                    }
                }
            }
            if (pool == null) {
                pool = new PropertyBag();
                Section(inventory, "Pool").addBag(id, pool);
            }
            Merge(pool, request);
            pool.set("PoolType", kind);
            Derive(inventory, pool);
            foreach (PropertyBag machine in machines) {
                machine.set("Pool_id", id);
                if (vms) {
                    machine.set("IsInPool", "true");
                }
            }
            command?.Pools.Add(id);
            return null;
        }

        // The pool's fields that follow from its settings.
        private static void Derive(PropertyBag inventory, PropertyBag pool)
        {
            pool.set("Enabled", pool.get("Disabled") == "true" ? "false" : "true");
            if (pool.get("DefaultProtocol") != null) {
                pool.set("Protocol", pool.get("DefaultProtocol"));
            }
            PropertyBag vc = pool.get("Vc_id") == null ? null : Section(inventory, "Vc").getBag(pool.get("Vc_id"));
            if (vc != null) {
                pool.set("VcServerName", vc.get("ServerName"));
            }
        }

        private static string RemovePool(PropertyBag inventory, PropertyBag request)
        {
            string id = request.get("Pool_id");
            string refusal;
            if (Find(inventory, "Pool", id, "pool", out refusal) == null) {
                return refusal;
            }
            Section(inventory, "Pool").removeAll(id);
            PropertyBag vms = Section(inventory, "Vm");
            foreach (string vmId in Where(vms, "Pool_id", id)) {
                if (request.get("DeleteFromDisk") == "true") {
                    vms.removeAll(vmId);
                } else {
                    vms.getBag(vmId).removeAll("Pool_id");
                    vms.getBag(vmId).set("IsInPool", "false");
                }
            }
            if (request.get("TerminateSession") == "true") {
                foreach (string sessionId in Where(Section(inventory, "Session"), "Pool_id", id)) {
                    Section(inventory, "Session").removeAll(sessionId);
                }
            }
            return null;
        }

        // Writes one line per network label of the cluster: the label and the most VMs it may take.
        private static string ExportNetworkLabelSpec(PropertyBag inventory, PropertyBag request, PropertyBag response)
        {
            string file = request.get("NetworkLabelConfigFile");
            string refusal;
            if (file == null) {
                return "NetworkLabelConfigFile must be provided";
            }
            if (Find(inventory, "Vc", request.get("Vc_id"), "vCenter", out refusal) == null) {
                return refusal;
            }
            List<string> labels = Where(Section(inventory, "NetworkLabel"), "ClusterPath", request.get("ClusterPath"));
            if (labels.Count == 0) {
                string none = "No network label found on cluster '" + request.get("ClusterPath") + "'";
                if (request.get("FailIfNoNetworkFound") == "true") {
                    return none;
                }
                response.add("__Warn", none);
            }
            File.WriteAllLines(file, labels.ConvertAll(label => label + "=" + request.get("MaxVMsPerNetworkLabel")));
            return null;
        }

        // Puts the request's values into the entry, leaving out the password and the command's own keys.
        private static void Merge(PropertyBag entry, PropertyBag request)
        {
            if (entry == null) {
                return;
            }
            for (int i = 0; i < request.size(); i++) {
                string name = request.getName(i);
                if (!request.isBag(i) && name != "Password" && !name.StartsWith("__")) {
                    entry.set(name, request.get(i));
                }
            }
        }

        private static PropertyBag Find(PropertyBag inventory, string section, string id, string kind, out string refusal)
        {
            PropertyBag entry = id == null ? null : Section(inventory, section).getBag(id);
            refusal = entry == null ? "Unknown " + kind + " '" + id + "'" : null;
            return entry;
        }

        // The names of the section's entries whose field has the value.
        private static List<string> Where(PropertyBag section, string field, string value)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < section.size(); i++) {
                if (section.isBag(i) && string.Equals(section.getBag(i).get(field), value, StringComparison.OrdinalIgnoreCase)) {
                    names.Add(section.getName(i));
                }
            }
            return names;
        }

        private static PropertyBag Section(PropertyBag inventory, string name)
        {
            PropertyBag section = inventory.getBag(name);
            if (section == null) {
                section = new PropertyBag();
                inventory.addBag(name, section);
            }
            return section;
        }

        private static PropertyBag Copy(PropertyBag bag)
        {
            PropertyBag copy = new PropertyBag();
            for (int i = 0; i < bag.size(); i++) {
                if (bag.isBag(i)) {
                    copy.addBag(bag.getName(i), bag.getBag(i));
                } else {
                    copy.add(bag.getName(i), bag.get(i));
                }
            }
            return copy;
        }

        private static PropertyBag Load(string path)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                return FromJson(doc.RootElement);
            }
        }

        private static void Save(string path, PropertyBag inventory)
        {
            using (FileStream stream = File.Create(path))
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true })) {
                ToJson(writer, inventory);
            }
        }

        private static void ToJson(Utf8JsonWriter writer, PropertyBag bag)
        {
            writer.WriteStartObject();
            for (int i = 0; i < bag.size(); i++) {
                writer.WritePropertyName(bag.getName(i));
                if (bag.isBag(i)) {
                    ToJson(writer, bag.getBag(i));
                } else {
                    writer.WriteStringValue(bag.get(i));
                }
            }
            writer.WriteEndObject();
        }

        private static PropertyBag FromJson(JsonElement obj)
        {
            PropertyBag bag = new PropertyBag();
            foreach (JsonProperty p in obj.EnumerateObject()) {
                if (p.Value.ValueKind == JsonValueKind.Object) {
                    bag.addBag(p.Name, FromJson(p.Value));
                } else {
                    bag.add(p.Name, p.Value.ToString());
                }
            }
            return bag;
        }
    }
}

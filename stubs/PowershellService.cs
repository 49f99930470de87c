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

        internal static mfw.MsgSendResult Handle(string path, string hint, PropertyBag request, PropertyBag response)
        {
            PropertyBag inventory;
            try {
                inventory = Load(path);
            } catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException) {
                response.errorText = "cannot read the inventory " + path + ": " + e.Message;
                return mfw.MsgSendResult.ErrFAILED;
            }

            foreach (string[] reply in SectionReplies) {
                if (reply[0] == hint) {
                    response.addBag(reply[2], Section(inventory, reply[1]));
                    return mfw.MsgSendResult.OK;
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
                response.errorText = "unknown request " + hint;
                return mfw.MsgSendResult.ErrFAILED;
            }
            return mfw.MsgSendResult.OK;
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
                string time = ev == null ? null : ev.get("Time") ?? "";
                if (ev == null || (start != null && string.CompareOrdinal(time, start) < 0) ||
                    (end != null && string.CompareOrdinal(time, end) > 0)) {
                    continue;
                }
                result.addBag(events.getName(i), ev);
            }
            return result;
        }

        private static PropertyBag Section(PropertyBag inventory, string name)
        {
            return inventory.getBag(name) ?? new PropertyBag();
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

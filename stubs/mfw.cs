// Stand-in for the message library's channel to the View Connection Server (evteto.view.mfw.mfw and
// sysmsg), which can't be had. There is no channel: a request goes in process to the PowershellService
// stand-in, whose inventory is the JSON file named by the VIEW_SERVER_INVENTORY environment variable.
using System;
using System.IO;

namespace evteto.view.mfw
{
    public class mfw
    {
        public enum MsgSendResult { OK, ErrCHANNEL, ErrFAILED }

        public static bool connectDefault()
        {
            string path = Environment.GetEnvironmentVariable("VIEW_SERVER_INVENTORY");
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static MsgSendResult SendMsg(string service, string hint, PropertyBag request, ref PropertyBag response)
        {
            if (service != "PowershellService") {
                response.errorText = "unknown service " + service;
                return MsgSendResult.ErrFAILED;
            }
            return PowershellService.Handle(Environment.GetEnvironmentVariable("VIEW_SERVER_INVENTORY"), hint, request, response);
        }

        public static void closeChannel()
        {
        }
    }

    public class sysmsg
    {
        public static void debug(string text)
        {
            System.Diagnostics.Debug.WriteLine(text);
        }
    }
}

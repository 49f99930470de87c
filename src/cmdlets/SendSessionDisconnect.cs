/*
 * Asks the service to disconnect sessions, sending one request per pipeline record with the
 * Session_id bound for it. Unlike the linked clone cmdlets, it has no invocation ID or closing
 * request and writes nothing to the pipeline.
 */
using evteto.view.mfw;
using System.Management.Automation;

namespace evteto.view.powershell.cmdlets
{
   [Cmdlet(VerbsCommunications.Send, "SessionDisconnect")]
   public class SendSessionDisconnect : ViewCmdlet {
      private PropertyBag Response = new PropertyBag();

      private string paramSession_id;
      private bool setParamSession_id = false;

      [Parameter(
         Position=0,
         ValueFromPipelineByPropertyName=true,
         HelpMessage="Session to be disconnected. Can be obtained from Get-LocalSession."
      )]
      public string Session_id {
         get { return paramSession_id; }
         set { paramSession_id = value; setParamSession_id = true; }
      }


      /// <summary>
      /// After a request reports an error, every later record is skipped.
      /// </summary>
      private bool ErrorReported = false;

      protected override void BeginProcessing() {
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         PropertyBag Request = new PropertyBag();

         // The flag is cleared after use, so a positional value given once is sent only with the
         // first record's request.
         if (setParamSession_id) {
            AddToBag(Request, "Session_id", paramSession_id);
            setParamSession_id = false;
         }

         ErrorReported = sendRequest("SendSessionDisconnect", Request, Response);

         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::SendSessionDisconnect");
      }
   }
}

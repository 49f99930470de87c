/*
 * Reads the license state and writes it as one VVLicense object. The empty request is sent once in
 * BeginProcessing, and ProcessRecord copies two values from the stored Response unless the send
 * failed.
 */
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "License")]
    public class GetLicense : ViewCmdlet {
      

      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
 
         ErrorReported = sendRequest("GetLicense", request, Response);
         if (ErrorReported) {
            return;
         }
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::GetLicense");
      
         PSObject output1 = PSObject.AsPSObject(new VVLicense());
         
         // These keys contain spaces, so in PowerShell the properties must be quoted, e.g.
         // $lic.'Expiry Date'.
         output1.Properties.Add(new PSNoteProperty("Expiry Date", Response.get("Expiry Date")));
         output1.Properties.Add(new PSNoteProperty("View Composer Enabled", Response.get("View Composer Enabled")));
         //for each VVLicense
         WriteObject(output1);
      }
   }
}

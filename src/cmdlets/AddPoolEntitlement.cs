using System.Management.Automation;
using System;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {

   /// <summary>Adds entitlements to a View desktop pool.</summary>
   /// <para type="description">Authorize the specified user's or group's access to the specified desktop pool.</para>
   ///<NoCommand/>

   [Cmdlet("Add", "PoolEntitlement")]
   public class AddPoolEntitlement : ViewCmdlet
   {

      /// <summary>The following is the definition of the input parameter "Pool_id".</summary>
      /// <para type="description">ID of desktop pool to which users will be entitled.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of desktop pool to which users will be entitled.")]
      public string Pool_id {
         get { return paramPool_id; }
         set { paramPool_id = value; setParamPool_id = true; }
      }
      private string paramPool_id;
      private bool setParamPool_id;

      /// <summary>The following is the definition of the input parameter "Sid".</summary>
      /// <para type="description">SID of user or group to be entitled. Can be obtained from Get-User. Multiple SIDs can be piped to this cmdlet.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="SID of user or group to be entitled. Can be obtained from Get-User. Multiple SIDs can be piped to this cmdlet.")]
      public string Sid {
         get { return paramSid; }
         set { paramSid = value; setParamSid = true; }
      }
      private string paramSid;
      private bool setParamSid;

      /// <summary>Cmdlet instance ID for this operation. Server needs this ID because the powershell host could be calling multiple powershell cmdlets concurrently.</summary>
      private String cmdletId;

      /// <summary>PowerShell supports the notion of a Begin, Process, and End. Because we are chunking requests instead of being stream-oriented, we need only send the constructed BeginProcessing</summary>
      protected override void BeginProcessing()
      {
         // A fresh ID per invocation lets the server tie together the separate request sent for
         // each record and the closing request from EndProcessing.
         cmdletId = Guid.NewGuid().ToString();
      }

      /// <summary>Overload ProcessRecord to send the request to the service host. Collect the response from the service host and batch all the output items for the End{} processing.</summary>
      protected override void ProcessRecord()
      {
         // Once a record fails, later records are skipped, but EndProcessing still sends its
         // closing message.
         if (ErrorReported) {
            return;
         }

         PropertyBag PSBoundParametersBag = new PropertyBag();
         // Pool_id is limited to 64 characters; a null value passes.
         if (paramPool_id != null && paramPool_id.Length > 64) {
            WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamPool_id) {
            AddToBag(PSBoundParametersBag, "Pool_id", paramPool_id);
            // Cleared so a value is sent only with the record that bound it. With several piped
            // SIDs, each record carries its own Sid.
            setParamPool_id = false;
         }
         if (setParamSid) {
            AddToBag(PSBoundParametersBag, "Sid", paramSid);
            setParamSid = false;
         }

         // Set on every record's request, so each one carries the invocation ID.
         PSBoundParametersBag.set("__CMDLET-ID__", cmdletId);

         ErrorReported = sendRequest("AddPoolEntitlement", PSBoundParametersBag, this.Response);
         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::AddPoolEntitlement");
      }

      /// <summary>Notify the server that this operation is complete, and use the response from the server to construct the output parameter object.</summary>
      protected override void EndProcessing()
      {
         /* We should still send an end processing message because the client side object gets created but not destroyed for failed invocations */
         PropertyBag PSBoundParametersBag = new PropertyBag();
         PSBoundParametersBag.set("__CMDLET-ID__", cmdletId);
         // Marks this as the closing request, which carries no Pool_id or Sid.
         PSBoundParametersBag.set("__CMDLET-END__", "true");

         ErrorReported = sendRequest("AddPoolEntitlement", PSBoundParametersBag, this.Response);
         if (ErrorReported) {
            return;
         }

         // The output is built only from the closing response, so one object is written per
         // invocation, not one per piped SID.
         PSObject Result = PSObject.AsPSObject(new PoolEntitlement());
         Result.Properties.Add(new PSNoteProperty("EntitlementsAdded", Response.get("EntitlementsAdded")));

         WriteObject(Result);
      }

      private bool ErrorReported;

      private PropertyBag Response = new PropertyBag();
   }

} // end namespace evteto.view.powershell.cmdlets

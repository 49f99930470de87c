using System.Management.Automation;
using System;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {

   /// <summary>Removes entitlements from a View desktop pool.</summary>
   /// <para type="description">Remove the specified user's or group's access to the specified desktop pool.</para>
   ///<NoCommand/>

   [Cmdlet("Remove", "PoolEntitlement")]
   public class RemovePoolEntitlement : ViewCmdlet
   {

      /// <summary>The following is the definition of the input parameter "Pool_id".</summary>
      /// <para type="description">ID of desktop pool from which user entitlements will be removed.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of desktop pool from which user entitlements will be removed.")]
      public string Pool_id {
         get { return paramPool_id; }
         set { paramPool_id = value; setParamPool_id = true; }
      }
      private string paramPool_id;
      private bool setParamPool_id;

      /// <summary>The following is the definition of the input parameter "Sid".</summary>
      /// <para type="description">SID of user or group to be unentitled. Can be obtained from Get-User. Multiple SIDs can be piped to this cmdlet.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="SID of user or group to be unentitled. Can be obtained from Get-User. Multiple SIDs can be piped to this cmdlet.")]
      public string Sid {
         get { return paramSid; }
         set { paramSid = value; setParamSid = true; }
      }
      private string paramSid;
      private bool setParamSid;

      /// <summary>The following is the definition of the input parameter "ForceRemove".</summary>
      /// <para type="description">If this operation will remove all entitlements from a pool, an error will be thrown. Set to true to force such an operation.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="If this operation will remove all entitlements from a pool, an error will be thrown. Set to true to force such an operation.")]
      public bool ForceRemove {
         get { return paramForceRemove; }
         set { paramForceRemove = value; setParamForceRemove = true; }
      }
      private bool paramForceRemove;
      private bool setParamForceRemove;

      /// <summary>Cmdlet instance ID for this operation. Server needs this ID because the powershell host could be calling multiple powershell cmdlets concurrently.</summary>
      private String cmdletId;

      /// <summary>PowerShell supports the notion of a Begin, Process, and End. Because we are chunking requests instead of being stream-oriented, we need only send the constructed BeginProcessing</summary>
      protected override void BeginProcessing()
      {
         // One ID per invocation ties every chunk sent from ProcessRecord to the closing message
         // in EndProcessing. A fresh GUID keeps concurrent cmdlets apart on the server.
         cmdletId = Guid.NewGuid().ToString();
      }

      /// <summary>Overload ProcessRecord to send the request to the service host. Collect the response from the service host and batch all the output items for the End{} processing.</summary>
      protected override void ProcessRecord()
      {
         if (ErrorReported) {
            return;
         }

         PropertyBag PSBoundParametersBag = new PropertyBag();
         // Checked before anything is sent. An ID longer than 64 characters stops this record and
         // every later one, but EndProcessing still sends its closing message.
         if (paramPool_id != null && paramPool_id.Length > 64) {
            WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamPool_id) {
            AddToBag(PSBoundParametersBag, "Pool_id", paramPool_id);
            // Flags are cleared after each record, so a piped record sends only the parameters
            // bound for it and not values left over from the previous record.
            setParamPool_id = false;
         }
         if (setParamSid) {
            AddToBag(PSBoundParametersBag, "Sid", paramSid);
            setParamSid = false;
         }
         if (setParamForceRemove) {
            AddToBag(PSBoundParametersBag, "ForceRemove", paramForceRemove);
            setParamForceRemove = false;
         }

         // Every chunk carries the same ID so the server can group the chunks into one operation.
         PSBoundParametersBag.set("__CMDLET-ID__", cmdletId);

         ErrorReported = sendRequest("RemovePoolEntitlement", PSBoundParametersBag, Response);
         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::RemovePoolEntitlement");
      }

      /// <summary>Notify the server that this operation is complete, and use the response from the server to construct the output parameter object.</summary>
      protected override void EndProcessing()
      {
         /* We should still send an end processing message because the client side object gets created but not destroyed for failed invocations */
         PropertyBag PSBoundParametersBag = new PropertyBag();
         // Sent even after ProcessRecord has reported an error. The result of this call overwrites
         // ErrorReported.
         PSBoundParametersBag.set("__CMDLET-ID__", cmdletId);
         PSBoundParametersBag.set("__CMDLET-END__", "true");

         ErrorReported = sendRequest("RemovePoolEntitlement", PSBoundParametersBag, Response);
         if (ErrorReported) {
            return;
         }

         PSObject Result = PSObject.AsPSObject(new PoolEntitlement());
         // The count is read only from the response to the closing message.
         Result.Properties.Add(new PSNoteProperty("EntitlementsRemoved", Response.get("EntitlementsRemoved")));

         WriteObject(Result);
      }

      private bool ErrorReported;

      private PropertyBag Response = new PropertyBag();
   }

} // end namespace evteto.view.powershell.cmdlets

/*
 * Lists pools from the service and narrows them with optional wildcard filters before writing one
 * Pool object per match. BeginProcessing fetches every pool once with an empty request, and the
 * filters are applied only locally in ProcessRecord. ProcessRecord can run once per piped object,
 * because every filter binds by property name. A pool must pass all seven filters in a fixed
 * order. The filter methods share the pipeFilterSkipped fields to record which filter rejected
 * pools, so the final error message can name the one parameter to blame.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "Pool")]
    public class GetPool : ViewCmdlet {
      /// <summary>
      /// Each filter accepts several wildcard patterns, and a value passes when any one of them
      /// matches. A null (unbound) array lets every value through.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on ID of pools.")]
      public string[] Pool_id { 
         get { return paramPool_id; } 
         set { paramPool_id = value; }
      }
      private string[] paramPool_id = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on pool display name (as shown in View Client sessions).")]
      public string[] DisplayName { 
         get { return paramDisplayName; } 
         set { paramDisplayName = value; }
      }
      private string[] paramDisplayName = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on pool description.")]
      public string[] Description { 
         get { return paramDescription; } 
         set { paramDescription = value; }
      }
      private string[] paramDescription = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on pool enabled/disabled state ('true' or 'false').")]
      public string[] Enabled { 
         get { return paramEnabled; } 
         set { paramEnabled = value; }
      }
      private string[] paramEnabled = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on default protocol (RDP, PCOIP, or RGS).")]
      public string[] Protocol { 
         get { return paramProtocol; } 
         set { paramProtocol = value; }
      }
      private string[] paramProtocol = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on name of vCenter server used for each pool.")]
      public string[] VcServerName { 
         get { return paramVcServerName; } 
         set { paramVcServerName = value; }
      }
      private string[] paramVcServerName = null;

      [Parameter(ValueFromPipelineByPropertyName=true,
         HelpMessage="Filter based on pool type.")]
      public string[] PoolType { 
         get { return paramPoolType; } 
         set { paramPoolType = value; }
      }
      private string[] paramPoolType = null;
      


      /// <summary>
      /// This becomes true when sendRequest reports failure, after which every ProcessRecord call
      /// returns at once.
      /// </summary>
      private bool ErrorReported = false;
      /// <summary>
      /// pipeFilterSkipped records that some filter rejected a pool, and pipeFilterSkippedName
      /// records which filter did so first. pipeFilterSkippedMany records that a different filter
      /// also rejected one. ProcessRecord resets both flags on each call.
      /// </summary>
      private bool pipeFilterSkipped = false;
      private bool pipeFilterSkippedMany = false;
      private string pipeFilterSkippedName;

      private PropertyBag Response = new PropertyBag();
      /// <summary>
      /// IgnoreCase lets a pattern such as 'pcoip' match a Protocol value of 'PCOIP'.
      /// </summary>
      private WildcardOptions wc_options = WildcardOptions.IgnoreCase;

      /// <summary>
      /// Returns true at the first matching pattern. For example, patterns {'desk*', 'lab?'} accept
      /// 'Desktop1' through the first and 'lab7' through the second. When nothing matches, the
      /// method logs its name in the shared skip fields and returns false. The six methods below
      /// follow the same shape for their own parameters.
      /// </summary>
      private bool pipeFilter_Pool_id(string valCompare) {
         if (paramPool_id == null) {
            return true;
         }
         foreach (string wc_str in paramPool_id) {
            // A new WildcardPattern is built for every pattern on every call, so the work grows
            // with pools times patterns.
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         // The first rejection in this ProcessRecord call stores this filter's name. Further
         // rejections by the same filter change nothing, while a rejection after another filter's
         // marks the result as mixed.
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Pool_id";
         } else if (pipeFilterSkippedName != "Pool_id") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_DisplayName(string valCompare) {
         if (paramDisplayName == null) {
            return true;
         }
         foreach (string wc_str in paramDisplayName) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "DisplayName";
         } else if (pipeFilterSkippedName != "DisplayName") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_Description(string valCompare) {
         if (paramDescription == null) {
            return true;
         }
         foreach (string wc_str in paramDescription) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Description";
         } else if (pipeFilterSkippedName != "Description") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_Enabled(string valCompare) {
         if (paramEnabled == null) {
            return true;
         }
         foreach (string wc_str in paramEnabled) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Enabled";
         } else if (pipeFilterSkippedName != "Enabled") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_Protocol(string valCompare) {
         if (paramProtocol == null) {
            return true;
         }
         foreach (string wc_str in paramProtocol) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Protocol";
         } else if (pipeFilterSkippedName != "Protocol") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_VcServerName(string valCompare) {
         if (paramVcServerName == null) {
            return true;
         }
         foreach (string wc_str in paramVcServerName) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "VcServerName";
         } else if (pipeFilterSkippedName != "VcServerName") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      private bool pipeFilter_PoolType(string valCompare) {
         if (paramPoolType == null) {
            return true;
         }
         foreach (string wc_str in paramPoolType) {
            WildcardPattern wc_pattern = new WildcardPattern(wc_str, wc_options);
            if (wc_pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "PoolType";
         } else if (pipeFilterSkippedName != "PoolType") {
            pipeFilterSkippedMany = true;
         }      
         return false;
      }
      
      /// <summary>
      /// The request is empty, so no filter reaches the service. Pipeline-bound filter values are
      /// not bound yet at this point.
      /// </summary>
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
 
         ErrorReported = sendRequest("GetPool", request, Response);
         if (ErrorReported) {
            return;
         }
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::GetPool");
      
         // The two flags are reset so the message reflects only this call's filtering.
         // pipeFilterSkippedName is left alone, but it is always rewritten before
         // pipeFilterSkipped reads true.
         PropertyBag response1 = Response.getBag("Pool");
         pipeFilterSkipped = false;
         pipeFilterSkippedMany = false;
         bool anyObjects_output = false;
         // Each entry's comparison value comes from the same-named key of its nested bag. For a
         // plain entry it is the entry's name, so a plain entry is tested by its name against
         // every filter.
         for (int i1 = 0; i1 < response1.size(); i1++) {
            String val_compare = null;
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("Pool_id");
            } else {
               val_compare = response1.getName(i1);
            }
            // Filters run in this fixed order, and a rejection skips the rest. For example, with
            // -Protocol RDP -Enabled true, a disabled pool is rejected by Enabled and never
            // reaches Protocol.
            if (!pipeFilter_Pool_id(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("DisplayName");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_DisplayName(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("Description");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_Description(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("Enabled");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_Enabled(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("Protocol");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_Protocol(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("VcServerName");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_VcServerName(val_compare)) {
               continue;
            }
            if (response1.isBag(i1)) {
               PropertyBag valuesBag = response1.getBag(i1);
               val_compare = valuesBag.get("PoolType");
            } else {
               val_compare = response1.getName(i1);
            }
            if (!pipeFilter_PoolType(val_compare)) {
               continue;
            }
            // Only pools that passed every filter get here. A nested bag yields a 'pool' property
            // holding its name, plus the properties PopulateFromBag adds.
            PSObject output1 = new PSObject(new Pool());
         
            bool generateOutput1 = true;
            if (response1.isBag(i1)) {
               output1.Properties.Add(new PSNoteProperty("pool", response1.getName(i1))); // for name of bag

               PropertyBag currentBag1 = response1.getBag(i1);
               generateOutput1 = PopulateFromBag(output1, currentBag1);
            } else {//value type is neither list nor bag
               output1.Properties.Add(new PSNoteProperty(response1.getName(i1), response1.get(i1)));
            }
          
            if (generateOutput1) {
               WriteObject(new PSObject(output1));
            }
            // The pool counts as output even when PopulateFromBag stops it from being written.
            anyObjects_output = true;
         }  // for i1
         // The message follows the skip fields. If Pool_id rejected pool A and Enabled rejected
         // pool B, the generic 'parameters' text is used. If only Enabled rejected pools, the
         // message names Enabled. With no rejections, the reply simply held no pools.
         if (!anyObjects_output) {
            string errmsg;
            if (pipeFilterSkippedMany) {
               errmsg = "No output object matching the parameters";
            } else if (pipeFilterSkipped) {
               errmsg = "No output object matching the " + pipeFilterSkippedName + " parameter";
            } else {
               errmsg = "No output object";
            }
            WriteError(new ErrorRecord(new Exception(errmsg),
                                  "No object",
                                  ErrorCategory.ObjectNotFound,
                                  this));
         }
      }
   }
}

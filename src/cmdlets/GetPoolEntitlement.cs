/*
 * Lists pool entitlements from the View service, optionally narrowed by wildcard patterns on pool
 * ID. BeginProcessing fetches the whole entitlement list once, sending an empty request.
 * ProcessRecord runs for each pipeline record, or once without input. Each run filters that same
 * cached Response by the current Pool_id patterns and writes the matches. pipeFilter_Pool_id
 * records which filter rejected entries, so the closing error can say why nothing was written.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
[Cmdlet(VerbsCommon.Get, "PoolEntitlement")]
public class GetPoolEntitlement : ViewCmdlet {
  private string[] paramPool_id;
  /// <summary>
  /// Set from sendRequest's result; when true, ProcessRecord returns at once and builds nothing
  /// from the response.
  /// </summary>
  private bool ErrorReported = false;

  [Parameter(Position=0, ValueFromPipelineByPropertyName=true, HelpMessage="Filter based on the ID of each pool.")]
  public string[] Pool_id {
    get {
      return paramPool_id;
    }
    set {
      paramPool_id = value;
    }
  }

  private PropertyBag Response = new PropertyBag();
  /// <summary>
  /// Case-insensitive, so a pattern "desk*" matches "Desk01".
  /// </summary>
  WildcardOptions wc_options = WildcardOptions.IgnoreCase;
  // Set if pipeline data was skipped due to a parameter mismatch.
  private bool pipeFilterSkipped = false;
  // Set if multiple kinds of filters were skipped
  private bool pipeFilterSkippedMany = false;
  private String pipeFilterSkippedName;
  // Returns true if the input value matches the Pool_id parameter.
  private bool pipeFilter_Pool_id(string valCompare) {
    if (paramPool_id == null) {
      // No filter, match anything.
      return true;
    }
    // Determine if the filter matches the bag member.
    foreach (String filterStr in paramPool_id) {
      WildcardPattern wcp = new WildcardPattern(filterStr, wc_options);
      if (wcp.IsMatch(valCompare)) {
        return true;
      }
    }
    // Only the name of the first rejecting filter is kept; a rejection by a filter with a
    // different name marks several filters as involved.
    if (!pipeFilterSkipped) {
      pipeFilterSkipped = true;
      pipeFilterSkippedName = "Pool_id";
    }
    else if (pipeFilterSkippedName != "Pool_id") {
      pipeFilterSkippedMany = true;
    }
    // Filter mismatch.
    return false;
  }

  protected override void BeginProcessing() {
    evteto.view.mfw.PropertyBag bag = new evteto.view.mfw.PropertyBag();
    ErrorReported = this.sendRequest("GetPoolEntitlement", bag, Response);
    if (ErrorReported) {
      return;
    }
  }

  protected override void ProcessRecord() {
    if (ErrorReported) {
      return;
    }
    this.BatchErrorsAndWarnings(Response, "PowershellService::GetPoolEntitlement");
    evteto.view.mfw.PropertyBag listBag = Response.getBag("Entitlement");
    // Cleared on each call because the same Response is filtered again for every pipeline record.
    pipeFilterSkipped = false;
    pipeFilterSkippedMany = false;
    bool outputObject = false;
    for (int i = 0; i < listBag.size(); i++) {
      string fieldVal = null;
      // Bag entries are compared on their own Pool_id value, plain entries on their name.
      if (listBag.isBag(i)) {
        evteto.view.mfw.PropertyBag valuesBag = listBag.getBag(i);
        fieldVal = valuesBag.get("Pool_id");
      } else {
        fieldVal = listBag.getName(i);
      }
      if (!pipeFilter_Pool_id(fieldVal)) {
        continue;
      }
      PSObject outObj = new PSObject(new PoolEntitlement());
      bool objectPopulated = true;
      if (listBag.isBag(i)) {
        outObj.Properties.Add(new PSNoteProperty("entitlement", listBag.getName(i)));
        evteto.view.mfw.PropertyBag valuesBag = listBag.getBag(i);
        objectPopulated = PopulateFromBag(outObj, valuesBag);
      } else {
        outObj.Properties.Add(new PSNoteProperty(listBag.getName(i), listBag.get(i)));
      }
      if (objectPopulated) {
        WriteObject(new PSObject(outObj));
      }
      // Counts filter matches, even when PopulateFromBag returned false and nothing was written.
      outputObject = true;
    }
    if (!outputObject) {
      String errStr;
      // Example: if the patterns match nothing, pipeFilterSkipped is set with the name "Pool_id",
      // and the message becomes "No output object matching the Pool_id parameter". An empty list
      // gives plain "No output object".
      if (pipeFilterSkippedMany) {
        errStr = "No output object matching the parameters";
      }
      else if (pipeFilterSkipped) {
        errStr = "No output object matching the " + pipeFilterSkippedName + " parameter";
      }
      else {
        errStr = "No output object";
      }
      WriteError(new ErrorRecord(new Exception(errStr), "No object", ErrorCategory.ObjectNotFound, this));
    }
  }
}
}

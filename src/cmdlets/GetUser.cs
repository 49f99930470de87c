/*
 * Looks up users and groups through the View service's GetUser request. Each parameter setter also
 * raises a matching flag, and BeginProcessing copies only flagged parameters into the request bag.
 * Anything the caller did not pass is left out rather than sent as false or null. The request runs
 * once, before any pipeline input. ProcessRecord then writes every entry of the "User" list as a
 * User object.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
[Cmdlet(VerbsCommon.Get, "User")]
public class GetUser : ViewCmdlet {
  private bool paramIncludeUser;
  /// <summary>
  /// Tracks whether IncludeUser was passed at all, since the bool field alone cannot tell an
  /// explicit false from an absent parameter.
  /// </summary>
  private bool setParamIncludeUser = false;
  private bool paramIncludeGroup;
  private bool setParamIncludeGroup = false;
  private string paramName;
  private bool setParamName = false;
  private string paramDomain;
  private bool setParamDomain = false;
  private bool ErrorReported = false;

  [Parameter(HelpMessage="Include user accounts in output. Defaults to $true.")]
  public bool IncludeUser {
    get {
      return paramIncludeUser;
    }
    set {
      paramIncludeUser = value;
      setParamIncludeUser = true;
    }
  }

  [Parameter(HelpMessage="Include user groups in output. Defaults to $true.")]
  public bool IncludeGroup {
    get {
      return paramIncludeGroup;
    }
    set {
      paramIncludeGroup = value;
      setParamIncludeGroup = true;
    }
  }

  [Parameter(HelpMessage="Search for a specific user or group name, allowing partial matches from the start of the name.")]
  public string Name {
    get {
      return paramName;
    }
    set {
      paramName = value;
      setParamName = true;
    }
  }

  [Parameter(HelpMessage="Search for users or groups in a specific domain.")]
  public string Domain {
    get {
      return paramDomain;
    }
    set {
      paramDomain = value;
      setParamDomain = true;
    }
  }

  private PropertyBag Response = new PropertyBag();

  protected override void BeginProcessing() {
    evteto.view.mfw.PropertyBag bag = new evteto.view.mfw.PropertyBag();
    if (setParamIncludeUser) {
      AddToBag(bag, "IncludeUser", paramIncludeUser);
      setParamIncludeUser = false;
    }
    if (setParamIncludeGroup) {
      AddToBag(bag, "IncludeGroup", paramIncludeGroup);
      setParamIncludeGroup = false;
    }
    if (setParamName) {
      AddToBag(bag, "Name", paramName);
      setParamName = false;
    }
    if (setParamDomain) {
      AddToBag(bag, "Domain", paramDomain);
      setParamDomain = false;
    }
    // When sendRequest returns true, ErrorReported stays set and ProcessRecord writes nothing.
    ErrorReported = this.sendRequest("GetUser", bag, Response);
    if (ErrorReported) {
      return;
    }
  }

  protected override void ProcessRecord() {
    if (ErrorReported) {
      return;
    }
    this.BatchErrorsAndWarnings(Response, "PowershellService::GetUser");
    evteto.view.mfw.PropertyBag listBag = Response.getBag("User");
    bool outputObject = false;
    for (int i = 0; i < listBag.size(); i++) {
      PSObject outObj = new PSObject(new User());
      bool objectPopulated = true;
      // A nested bag becomes a User object whose "user" property holds the entry name, with the
      // rest filled by PopulateFromBag. A plain entry becomes a single name/value note property.
      if (listBag.isBag(i)) {
        outObj.Properties.Add(new PSNoteProperty("user", listBag.getName(i)));
        evteto.view.mfw.PropertyBag valuesBag = listBag.getBag(i);
        objectPopulated = PopulateFromBag(outObj, valuesBag);
      } else {
        outObj.Properties.Add(new PSNoteProperty(listBag.getName(i), listBag.get(i)));
      }
      if (objectPopulated) {
        WriteObject(new PSObject(outObj));
      }
      outputObject = true;
    }
    // Setting ErrorReported here makes any later ProcessRecord call return immediately, so the
    // not-found error is written at most once.
    if (!outputObject) {
      WriteError(new ErrorRecord(new Exception("No output object"), "No object", ErrorCategory.ObjectNotFound, this));
      ErrorReported = true;
    }
  }
}
}

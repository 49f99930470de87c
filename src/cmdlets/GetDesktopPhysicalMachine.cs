/*
 * Fetches the full list of physical machines from the service once in BeginProcessing.
 * ProcessRecord then filters the returned entries locally with case-insensitive wildcard patterns
 * and writes each one that passes as a PSObject. The six pipeFilter_ methods share the
 * pipeFilterSkipped, pipeFilterSkippedName and pipeFilterSkippedMany fields, which record why
 * entries were dropped so that an empty result can name the parameter responsible. BeginProcessing
 * has to run first, because it fills Response and sets ErrorReported, and ProcessRecord only reads
 * them.
 */
namespace evteto.view.powershell.cmdlets
{
   using System;
   using System.Management.Automation;
   using System.Security.Principal;
   using evteto.view.mfw;

/// <summary>
/// <para>
///This cmdlet returns a set of physical machine objects
/// </para>
/// </summary>
[Cmdlet(VerbsCommon.Get, "DesktopPhysicalMachine")]
public class GetDesktopPhysicalMachine : ViewCmdlet {
   /// <summary>
   /// <para>
   /// Filter based on machine display name.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on machine display name.")]
   public string[]
   DisplayName {
      get { return paramDisplayName; }
      set { paramDisplayName = value; }
   }

   /// <summary>
   /// <para>
   /// Filter based on long machine description.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on long machine description.")]
   public string[]
   Description {
      get { return paramDescription; }
      set { paramDescription = value; }
   }

   /// <summary>
   /// <para>
   /// Filter based on machine DNS name.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on machine DNS name.")]
   public string[]
   Hostname {
      get { return paramHostname; }
      set { paramHostname = value; }
   }

   /// <summary>
   /// <para>
   /// Filter based on machine SID. This field is currently not populated.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on machine SID. This field is currently not populated.")]
   public string[]
   Sid {
      get { return paramSid; }
      set { paramSid = value; }
   }

   /// <summary>
   /// <para>
   /// Filter based on machine state. Can be 'Available', 'Connected', 'Disconnected', 'ConfigurationError', 'Validating', or 'AgentUnreachable'.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on machine state. Can be 'Available', 'Connected', 'Disconnected', 'ConfigurationError', 'Validating', or 'AgentUnreachable'.")]
   public string[]
   State {
      get { return paramState; }
      set { paramState = value; }
   }

   /// <summary>
   /// <para>
   /// Filter based on operating system of machine. Can be 'XP', 'Vista', or 'Win7'.
   /// </para>
   /// </summary>
[Parameter( ValueFromPipelineByPropertyName = true, HelpMessage = "Filter based on operating system of machine. Can be 'XP', 'Vista', or 'Win7'.")]
   public string[]
   OS {
      get { return paramOS; }
      set { paramOS = value; }
   }

   /// <summary>
   /// Returns true when no DisplayName filter was bound or when any of its patterns matches the
   /// value. With patterns "web*" and "db1", the value "WEB-02" passes through the first pattern
   /// because matching ignores case. A bound but empty array has no pattern that could match, so it
   /// rejects every value.
   /// </summary>
   private bool
   pipeFilter_DisplayName (string valCompare) {
      if (null == paramDisplayName)
         return true;
      foreach (string p in paramDisplayName) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      // On a miss, the name of the first filter that rejects an entry is kept, and a later miss
      // from a different filter sets pipeFilterSkippedMany. If entries A and B both fail here, the
      // name stays DisplayName; if entry C then fails the OS filter, the flag is set.
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "DisplayName";
      } else if ("DisplayName" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   /// <summary>
   /// Uses the same matching and rejection bookkeeping as pipeFilter_DisplayName, applied to the
   /// entry's Description value.
   /// </summary>
   private bool
   pipeFilter_Description (string valCompare) {
      if (null == paramDescription)
         return true;
      foreach (string p in paramDescription) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "Description";
      } else if ("Description" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   private bool
   pipeFilter_Hostname (string valCompare) {
      if (null == paramHostname)
         return true;
      foreach (string p in paramHostname) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "Hostname";
      } else if ("Hostname" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   private bool
   pipeFilter_Sid (string valCompare) {
      if (null == paramSid)
         return true;
      foreach (string p in paramSid) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "Sid";
      } else if ("Sid" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   /// <summary>
   /// State values are matched as wildcards too, so the pattern "*connected" takes in both
   /// Connected and Disconnected.
   /// </summary>
   private bool
   pipeFilter_State (string valCompare) {
      if (null == paramState)
         return true;
      foreach (string p in paramState) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "State";
      } else if ("State" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   /// <summary>
   /// A pattern such as "Win*" keeps an entry whose OS value is "Win7" and drops one whose value is
   /// "XP".
   /// </summary>
   private bool
   pipeFilter_OS (string valCompare) {
      if (null == paramOS)
         return true;
      foreach (string p in paramOS) {
         WildcardPattern wp = new WildcardPattern(p, wc_options);
         if (wp.IsMatch(valCompare))
            return true;
      }
      if (! pipeFilterSkipped) {
         pipeFilterSkipped = true;
         pipeFilterSkippedName = "OS";
      } else if ("OS" != pipeFilterSkippedName) {
         pipeFilterSkippedMany = true;
      }
      return false;
   }

   /// <summary>
   /// Cmdlet code for BeginProcessing.
   /// </summary>
    protected override void BeginProcessing()
    {
      // The request bag is left empty, so no filter is sent with the call; every filter is applied
      // locally to whatever the service returns.
      PropertyBag Request = new PropertyBag();

      // When sendRequest returns true, ErrorReported makes each ProcessRecord call return early,
      // with neither output nor the not-found error.
      ErrorReported = sendRequest("GetDesktopPhysicalMachine",
                                  Request,
                                  Response);

      if (ErrorReported) {
         return;
      }
    }

   /// <summary>
   /// Cmdlet code for ProcessRecord.
   /// </summary>
   protected override void ProcessRecord() {
      if (ErrorReported)
         return;

      BatchErrorsAndWarnings(Response, "PowershellService::GetDesktopPhysicalMachine");

      // Each entry in Pm is either a nested bag of named fields or a plain name/value pair.
      PropertyBag Pm = Response.getBag("Pm");
      // ProcessRecord can run once per pipeline input record, each time filtering the same
      // Response with newly bound parameters. The rejection flags are therefore cleared here, and
      // SomethingFound is likewise local to each record.
      pipeFilterSkipped = false;
      pipeFilterSkippedMany = false;
      bool SomethingFound = false;
      for (int PmIndex=0; PmIndex < Pm.size(); ++PmIndex) {
      string temp = null;
      // A plain entry has no fields, so its name is the value compared by all six filters.
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("DisplayName");
      } else {
      temp = Pm.getName (PmIndex);
      }
      // The filters run in a fixed order and move on at the first miss, so an entry that fails
      // both DisplayName and OS is counted only against DisplayName.
      if (! pipeFilter_DisplayName(temp))
         continue;
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("Description");
      } else {
      temp = Pm.getName (PmIndex);
      }
      if (! pipeFilter_Description(temp))
         continue;
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("Hostname");
      } else {
      temp = Pm.getName (PmIndex);
      }
      if (! pipeFilter_Hostname(temp))
         continue;
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("Sid");
      } else {
      temp = Pm.getName (PmIndex);
      }
      if (! pipeFilter_Sid(temp))
         continue;
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("State");
      } else {
      temp = Pm.getName (PmIndex);
      }
      if (! pipeFilter_State(temp))
         continue;
      if (Pm.isBag(PmIndex)) {
            PropertyBag Pm_temp = Pm.getBag(PmIndex);
      temp = Pm_temp.get ("OS");
      } else {
      temp = Pm.getName (PmIndex);
      }
      if (! pipeFilter_OS(temp))
         continue;
        PSObject psObj = new PSObject(new DesktopPhysicalMachine());
       bool PopulateStatus = true;
      // A bag entry gets a "pm" note property holding the entry name, followed by the properties
      // PopulateFromBag adds. A plain entry becomes a single note property named after the entry.
      if (Pm.isBag(PmIndex)) {
         psObj.Properties.Add(new PSNoteProperty("pm", Pm.getName(PmIndex)));
         PropertyBag Pm_temp = Pm.getBag(PmIndex);
         PopulateStatus = PopulateFromBag(psObj, Pm_temp);
      } else {
         psObj.Properties.Add(new PSNoteProperty(Pm.getName(PmIndex), Pm.get(PmIndex)));
      }
         // An entry whose PopulateFromBag returned false is not written, yet it still sets
         // SomethingFound and so suppresses the not-found error.
         if (PopulateStatus)
            WriteObject(new PSObject(psObj));
         SomethingFound = true;
      }
      // When several filters rejected entries, the message is the generic one; when only one did,
      // the message names it. When nothing was rejected, Pm was empty and the message is plain "No
      // output object". WriteError is non-terminating, so later pipeline records are still
      // processed.
      if (! SomethingFound) {
   String msg;
   if (pipeFilterSkippedMany)
      msg = "No output object matching the parameters";
   else if (pipeFilterSkipped)
      msg = "No output object matching the " + pipeFilterSkippedName + " parameter";
   else
          msg = "No output object";
      WriteError(new ErrorRecord(new Exception(msg), "No object", ErrorCategory.ObjectNotFound, this));
       }
      return;
   }

   /// <summary>
   /// Filled once by BeginProcessing and read again by every ProcessRecord call.
   /// </summary>
   private PropertyBag Response = new PropertyBag();
   private bool ErrorReported = false;
   /// <summary>
   /// Each of these stays null until its parameter is bound, and null turns that filter off.
   /// </summary>
   private string[] paramDisplayName;
   private string[] paramDescription;
   private string[] paramHostname;
   private string[] paramSid;
   private string[] paramState;
   private string[] paramOS;
   /// <summary>
   /// These are reset at the start of each ProcessRecord and set by the pipeFilter_ methods.
   /// pipeFilterSkippedName is only read while pipeFilterSkipped is true.
   /// </summary>
   private bool pipeFilterSkipped = false;
   private bool pipeFilterSkippedMany = false;
   private string pipeFilterSkippedName = null;
   /// <summary>
   /// Shared by all six filters so that pattern matching ignores case.
   /// </summary>
   private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
}
} // PowershellServiceCmdlets

/*
 * Declares an empty type hierarchy rooted at ViewObject whose classes carry no data. Cmdlets such
 * as GetMonitor and GetProfileDisk wrap an instance in a PSObject, so the output lists the class
 * name and its base classes among its type names. Properties are added to the wrapper at run time,
 * not declared here.
 */
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   public class ViewObject
   {
   }
   
   /// <summary>
   /// Each class ending in Pool derives from Pool, so a type match on Pool covers the whole pool
   /// branch below.
   /// </summary>
   public class Pool : ViewObject
   {
   }
   
   public class MultiMachinePool : Pool
   {
   }
   
   public class VMSourcedPool : MultiMachinePool
   {
   }
   
   public class ProvisionedPool : VMSourcedPool
   {
   }
   
   public class ManualPool : VMSourcedPool
   {
   }
   
   public class ManualUnmanagedPool : MultiMachinePool
   {
   }
   
   public class TerminalServerPool : Pool
   {
   }
   
   /// <summary>
   /// Its base chain runs ProvisionedPool, VMSourcedPool, MultiMachinePool, Pool, ViewObject, so a
   /// wrapper around it lists all of these.
   /// </summary>
   public class AutomaticLinkedClonePool : ProvisionedPool
   {
   }

   public class AutomaticPool : ProvisionedPool
   {
   }
   
   public class ViewVC : ViewObject
   {
   }
   
   public class ComposerDomain : ViewObject
   {
   }
   
   public class VVLicense : ViewObject
   {
   }
   
   public class GlobalSetting : ViewObject
   {
   }
   
   public class EventReport : ViewObject
   {
   }
   
   public class EventReportList : ViewObject
   {
   }
   
   public class DesktopVM : ViewObject
   {
   }
   
   public class ConnectionBroker : ViewObject
   {
   }
   
   public class DesktopPhysicalMachine : ViewObject
   {
   }
   
   public class TerminalServer : ViewObject
   {
   }
   
   public class UserOwnership : ViewObject
   {
   }
   
   public class User : ViewObject
   {
   }
   
   public class PoolEntitlement : ViewObject
   {
   }
   
   public class RemoteSession : ViewObject
   {
   }

   public class LocalSession : ViewObject
   {
   }
   
   public class SessionDisconnect : ViewObject
   {
   }

   public class SessionLogoff : ViewObject
   {
   }
   
   
   public class LinkedCloneRefresh : ViewObject
   {
   }
   
   public class LocalSessionRollback : ViewObject
   {
   }
   
   public class LinkedCloneRecompose : ViewObject
   {
   }
   
   public class LinkedCloneRebalance : ViewObject
   {
   }
   
   public class VMReset : ViewObject
   {
   }
   
   /// <summary>
   /// Base object for GetProfileDisk output.
   /// </summary>
   public class ProfileDisk : ViewObject
   {
   }
   
   /// <summary>
   /// Base object for GetMonitor output.
   /// </summary>
   public class Monitor : ViewObject
   {
   }
   
   public class Echo : ViewObject
   {
   }
   
   public class CheckedOutDesktop : ViewObject
   {
   }
   
   public class CheckoutDesktop : ViewObject
   {
   }
   
   public class TransferServer : ViewObject
   {
   }
   
   public class TransferServerState : ViewObject
   {
   }
   
   public class TransferPackage : ViewObject
   {
   }
   
   public class PackageStatus : ViewObject
   {
   }
   
   public class CVPEndpoint : ViewObject
   {
   }
 
}

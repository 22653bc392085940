/*
 * Collects Windows services and drivers into database tables, builds a Drivers grid view and a
 * Services grid view over them, and can pass the non-built-in logon accounts it finds to a
 * user-group collector. ScServicesAll.Run opens a transaction and creates the file and registry
 * collectors that the per-service setters rely on. It then writes either every service and driver
 * or only the requested services with their dependency chains, writes the views, and ends the
 * transaction. A static map of lowercased service names to row ids is shared by every instance, so
 * a service written once is skipped by later runs in the same process. The other classes look up a
 * stored service status, run a fixed series of collectors, and record terminal-server mode and
 * settings.
 */
using Alvovio.Diag.Framework;
using ModeType = Alvovio.Diag.Framework.Progress.ModeType;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win;
using Sd = Alvovio.Diag;
using Win = Alvovio.Diag.Framework.WinApi;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;


namespace Alvovio.Diag.Os
{
    /// <summary>
    /// WPF XAML treats getUserGroups as this class's content property, so content placed inside the
    /// element in markup is assigned to that flag.
    /// </summary>
    [ContentPropertyAttribute("getUserGroups")]
    public class ScServicesAll : Collector
    {
        /// <summary>
        /// Only this constructor turns user-group collection on; the other two leave getUserGroups
        /// at false.
        /// </summary>
        public ScServicesAll()
        {
            this.getUserGroups = true;
        }

        public ScServicesAll(BackgroundWorker workerThread) : base(workerThread)
        {
        }

        /// <summary>
        /// The flag is exposed through the AddNameToSource override; the other constructors leave
        /// it false.
        /// </summary>
        public ScServicesAll(bool named)
        {
            this.addNameToSource = named;
        }

        protected override bool AddNameToSource
        {
            get { return this.addNameToSource; }
        }

        /// <summary>
        /// When true, Run hands the accounts gathered by SetServiceConfig to ScUserGroups; in
        /// selected mode WriteSelectedServices overwrites it from the requested list.
        /// </summary>
        public bool getUserGroups { get; set; }
        /// <summary>
        /// Null selects dump mode (every service and driver); otherwise only the listed names and
        /// what they depend on are written.
        /// </summary>
        internal List<ScService> GetServiceList { get; set; }

        /// <summary>
        /// Keys are lowercased names; Dictionary.Add throws on a repeated key and the empty catch
        /// drops the later entry, which is why services are added before drivers; a name that
        /// cannot be read is dropped the same way.
        /// </summary>
        private Dictionary<string, ServiceController> GetServicesAndDrivers()
        {
            Dictionary<string, ServiceController> _Services = new Dictionary<string, ServiceController>();
            ServiceController[] ServiceList = ServiceController.GetServices();
            ServiceController[] DriverList = ServiceController.GetDevices();

            // Do services first. 
            foreach (ServiceController service in ServiceList)
            {
                try
                {
                    _Services.Add(service.ServiceName.ToLowerInvariant(), service);
                }
                catch { }
            }

            // Then drivers won't override a Services
            foreach (ServiceController driver in DriverList)
            {
                try
                {
                    _Services.Add(driver.ServiceName.ToLowerInvariant(), driver);
                }
                catch { }
            }

            return _Services;
        }


        public override SdCmdTbl.Status Run()
        {
            // The sub-progress bar is reset to 100 steps and WriteService advances it once per
            // service it visits.
            App.Current.ProgressSubItem.Reset(ModeType.Task, "Collecting Services and Drivers", 100);
            bool IsDump = (GetServiceList == null);
            // UserList must exist before any service is written, because SetServiceConfig appends
            // logon accounts to it.
            _ScUserGroups = new ScUserGroups();
            this.UserList = new List<string>();
            // All service, dependency, file and registry rows of this run are written inside one
            // transaction.
            Sql.TransactionBegin(this.Db);

            // Both collectors are created before any writing because SetServiceFile and
            // GetServiceImagePath use them.
            _FileCollector = new FileInfoCollector(this.Db);
            _RegCollector = new RegistryCollector(this.Db);

            if (IsDump)
            {
                WriteAllServices();
            }
            else
            {
                WriteSelectedServices();
            }

            // Written inside the transaction, but only by the first run in the process because the
            // views flag is static.
            WriteViews();

            Sql.TransactionEnd(this.Db);

            // Collect users in service accounts
            if (this.getUserGroups)
            {
                // Each gathered account, already lowercased, becomes an ScGroupUserName with both
                // UserName and Name set to it.
                ScGroupUserName scUser;
                foreach (string UserName in this.UserList)
                {
                    scUser = new ScGroupUserName();
                    scUser.UserName = UserName;
                    scUser.Name = UserName;
                    this._ScUserGroups.UserNames.Add(scUser);
                }

                // The user-group collector is named after its own ToString plus this collector's
                // name before being passed to DirectCmd with this collector.
                this._ScUserGroups.Name = this._ScUserGroups.ToString() + "." + this.Name;
                this._ScUserGroups.DirectCmd(new ObjectName(), this.Name, this);
            }

            // Failures of single services are swallowed throughout, so Run reports Succeeded
            // whatever was written.
            this.UserList.Clear();
            return SdCmdTbl.Status.Succeeded;
        }


        /// <summary>
        /// Checks IsCanceled before each service; names already in _CollectedService are skipped
        /// inside WriteService.
        /// </summary>
        private void WriteAllServices()
        {
            foreach (ServiceController ServiceController_ in this.GetServicesAndDrivers().Values)
            {
                if (IsCanceled)
                {
                    break;
                }
                   
                WriteService(ServiceController_);
            }
        }


        /// <summary>
        /// Walks the requested services breadth-first through their dependencies. For example,
        /// requesting A where A depends on B and B on C writes A, then B, then C. Removing each
        /// found name from the map means a name reached twice is skipped on the second visit.
        /// </summary>
        private void WriteSelectedServices()
        {
            // Lowercased so the names match the keys of _CollectedService and
            // GetServicesAndDrivers.
            List<string> serviceNames = this.GetServiceList.ConvertAll(svc => svc.ServiceName.ToLowerInvariant());

            // Names already written by an earlier run, in this or another instance, are not looked
            // up again.
            serviceNames.RemoveAll(name => _CollectedService.ContainsKey(name));

            ScService tempService = new ScService();
            tempService.GetLogOnAsGroupMembership = true;

            // getUserGroups becomes true only if at least one requested entry asks for logon-group
            // membership, and this is settled before the early return below.
            if (this.GetServiceList.FindIndex(delegate(ScService svc){if (svc.GetLogOnAsGroupMembership) return true; else return false;}) > -1)
            {
                this.getUserGroups = true;
            }
            else
            {
                this.getUserGroups = false;
            }

            // When nothing is left to write, the service manager is not enumerated at all.
            if (serviceNames.Count == 0)
            {
                return;
            }

            Dictionary<string, ServiceController> services = GetServicesAndDrivers();
            Queue<string> pending_services = new Queue<string>(serviceNames);

            while (pending_services.Count > 0 && !IsCanceled)
            {
                // Dependency names are enqueued in their original case, so each name is lowercased
                // again here.
                string name = pending_services.Dequeue().ToLowerInvariant();
                ServiceController svc;

                // Unknown names and names already processed (removed from the map) are silently
                // dropped.
                if (!string.IsNullOrEmpty(name) && services.TryGetValue(name, out svc))
                {
                    services.Remove(name); // Remove from dict to avoid infinite loops in differnt service cross dependencies
                    // Dependencies are queued before this service is written, so they are written
                    // after it.
                    this.QueueDependencies(svc, pending_services);
                    WriteService(svc);
                }
            }
        }


        /// <summary>
        /// Follows only ServicesDependedOn, not DependentServices, so the walk goes from a service
        /// down to what it needs; a dependency whose name cannot be read is left out without error.
        /// </summary>
        private void QueueDependencies(ServiceController service, Queue<string> pending_services)
        {
            // We have to use exception handling here as properties are triggering QueryService calls internally
            
            try
            {
                foreach (ServiceController dependency in service.ServicesDependedOn)
                {
                    try
                    {
                        pending_services.Enqueue(dependency.ServiceName);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
 

        private bool IsServiceInList(ServiceController serviceController, List<ScService> serviceList)
        {
            string service_name = null;
            try
            {
                service_name = serviceController.ServiceName;
            }
            catch
            {
            }

            return
                serviceList == null ||
                service_name == null ||
                serviceList.Find(p => p.ServiceName.Equals(service_name, StringComparison.OrdinalIgnoreCase)) != null;
        }


        // Write a service to the database if not previously written
        // Write Service and Service dependency tables
        private void WriteService(ServiceController serviceController)
        {
            // The progress label prefers DisplayName and falls back to ServiceName; if even the
            // name check throws, the outer catch lets the service be written anyway.
            try
            {
                try
                {
                    App.Current.ProgressSubItem.Increment(serviceController.DisplayName);
                }
                catch (Exception)
                {
                    try
                    {
                        App.Current.ProgressSubItem.Increment(serviceController.ServiceName);
                    }
                    catch (Exception)
                    {
                    }
                }

                // avoid writing twice.
                if (_CollectedService.ContainsKey(serviceController.ServiceName.ToLowerInvariant()))
                {
                    return;
                }
            }
            catch (Exception)
            {
            }

            // Each setter swallows its own failures, so a row is still written with whatever
            // fields could be read.
            Service svc = new Service();

            this.SetDisplayName(svc, serviceController);
            this.SetServiceName(svc, serviceController);
            this.SetServiceStatus(svc, serviceController);
            this.SetServiceType(svc, serviceController);
            this.SetServiceConfig(svc, serviceController);
            this.SetServiceProcess(svc, serviceController);
            this.SetCanPauseAndContinue(svc, serviceController);
            this.SetCanShutdown(svc, serviceController);
            this.SetCanStop(svc, serviceController);

            string usedBy, dependOn;
            // One ServiceDependency row per link is written before the service row, and the
            // comma-joined names fill UsedBy and DependOn.
            this.WriteServiceDependency(serviceController, out usedBy, out dependOn);
            svc.UsedBy = usedBy;
            svc.DependOn = dependOn;

            try
            {
                // The name is recorded only after Write succeeds, so a service whose write threw
                // can be written by a later call.
                svc.Write(this.Db);
                _CollectedService.Add(svc.ServiceName.ToLowerInvariant(), svc.RowId);
            }
            catch { }
        }


        /// <summary>
        /// Falls back to an empty string when the property throws.
        /// </summary>
        private void SetDisplayName(Service service, ServiceController serviceController)
        {
            try
            {
                service.DisplayName = serviceController.DisplayName;
            }
            catch
            {
                service.DisplayName = "";
            }
        }


        /// <summary>
        /// Falls back to an empty string when the property throws, which also leaves the
        /// _CollectedService key empty.
        /// </summary>
        private void SetServiceName(Service service, ServiceController serviceController)
        {
            try
            {
                service.ServiceName = serviceController.ServiceName;
            }
            catch
            {
                service.ServiceName = "";
            }
        }


        /// <summary>
        /// The status is cast by number, so ServiceTbl.ServiceStatus values must match
        /// ServiceControllerStatus; NotAvailable on failure.
        /// </summary>
        private void SetServiceStatus(Service service, ServiceController serviceController)
        {
            try
            {
                service.ServiceStatus = (ServiceTbl.ServiceStatus)serviceController.Status;
            }
            catch
            {
                service.ServiceStatus = ServiceTbl.ServiceStatus.NotAvailable;
            }
        }


        /// <summary>
        /// Both fields start as NotAvailable, so a throwing ServiceType read leaves them there.
        /// </summary>
        private void SetServiceType(Service service, ServiceController serviceController)
        {
            service.ServiceType = ServiceTbl.ServiceType.NotAvailable;
            service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.NotAvailable;
            try
            {
                ServiceType type = serviceController.ServiceType;

                // Need to keep the ServiceType property in order to filter in Dump mode
                service.ServiceType = (ServiceTbl.ServiceType)serviceController.ServiceType;

                // ServiceTypeBasic groups the raw flags for the views. Values that combine flags,
                // such as Win32OwnProcess with InteractiveProcess (0x110), are Win32 when either
                // process flag is set, else NotAvailable.
                switch (type)
                {
                    case ServiceType.Win32OwnProcess:    // 0x10
                    case ServiceType.Win32ShareProcess:  // 0x20
                    case ServiceType.InteractiveProcess: // 0x100
                    case ServiceType.Adapter:            // 0x4
                        service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.Win32;
                        break;

                    case ServiceType.KernelDriver:       // 0x1
                        service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.Driver;
                        break;

                    case ServiceType.FileSystemDriver:  // 0x2
                    case ServiceType.RecognizerDriver:  // 0x8
                        service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.FileSystemDriver;
                        break;

                    default:
                        // A combined driver value such as 0x3 has no process bit: 0x3 & 0x30 is 0,
                        // so it stays NotAvailable and lands in the Drivers view, whose filter is
                        // "not Win32".
                        if ((type & (ServiceType.Win32OwnProcess | ServiceType.Win32ShareProcess)) != 0)
                        {
                            service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.Win32;
                        }
                        else
                        {
                            service.ServiceTypeBasic = ServiceTbl.ServiceTypeBasic.NotAvailable;
                        }
                        break;
                }
            }
            catch (Exception) { }

        }


        private void AppendToStringBuilder(string value, StringBuilder str)
        {
            if (str.Length > 0)
            {
                str.Append(", ");
            }

            str.Append(AppendLT_Service(value));
        }


        private string AppendLT_Service(string value)
        {
            return ("Service_"  + value + "_LT");
        }


        /// <summary>
        /// This setter and the two below leave the property unset when the controller throws.
        /// </summary>
        private void SetCanPauseAndContinue(Service service, ServiceController serviceController)
        {
            try
            {
                service.CanPauseAndContinue = serviceController.CanPauseAndContinue;
            }
            catch { }
        }


        private void SetCanShutdown(Service service, ServiceController serviceController)
        {
            try
            {
                service.CanShutdown = serviceController.CanShutdown;
            }
            // Will throw an exception for a type other than a service or driver.
            catch (Exception) { }
        }


        private void SetCanStop(Service service, ServiceController serviceController)
        {
            try
            {
                service.CanStop = serviceController.CanStop;
            }
            catch { }
        }


        /// <summary>
        /// Reads start mode, tag id, logon account and binary path from the service configuration,
        /// falls back to the registry ImagePath when the path is empty, then stores file details
        /// and records the account for group collection.
        /// </summary>
        private void SetServiceConfig(Service service, ServiceController serviceController)
        {
            // Initialised so every failure path still leaves LogonAs and the path as empty
            // strings.
            string ServiceBinaryPathName = "";
            service.LogonAs = "";
            try
            {
                Win.Service.QUERY_SERVICE_CONFIG config = Win.Service.GetConfig(serviceController);
                service.ServiceStartMode = config.dwStartType;
                service.TagId = config.dwTagId;
                service.LogonAs = config.lpServiceStartName;
                ServiceBinaryPathName = config.lpBinaryPathName;

                // If binary path is empty get it from registry
                if (string.IsNullOrEmpty(ServiceBinaryPathName))
                {
                    ServiceBinaryPathName = this.GetServiceImagePath(serviceController.ServiceName);

                    // For drivers guess it is driver name under Windows\System32\Drivers
                    if (string.IsNullOrEmpty(ServiceBinaryPathName) 
                        && (serviceController.ServiceType == ServiceType.KernelDriver 
                            || serviceController.ServiceType == ServiceType.FileSystemDriver))
                        ServiceBinaryPathName = @"system32\DRIVERS\" + serviceController.ServiceName + ".sys";
                }
            }
            catch (System.InvalidOperationException)
            {
                // On this failure path only services other than kernel drivers get the registry
                // fallback; a kernel driver keeps an empty path and gets no file details.
                if (serviceController.ServiceType != ServiceType.KernelDriver)
                {
                    ServiceBinaryPathName = this.GetServiceImagePath(serviceController.ServiceName);
                }
            }
            catch { }

            // SetServiceFile runs only when some path was found.
            if (!string.IsNullOrEmpty(ServiceBinaryPathName))
            {
                this.SetServiceFile(service, ServiceBinaryPathName);
            }
            
            // The config can leave LogonAs null; drivers with no account are reported as
            // LocalSystem.
            if (string.IsNullOrEmpty(service.LogonAs))
            {
                service.LogonAs = "";
                try
                {
                    if (serviceController.ServiceType == ServiceType.KernelDriver
                        || serviceController.ServiceType == ServiceType.FileSystemDriver)
                    {
                        service.LogonAs = "LocalSystem";
                    }
                }
                catch (Exception)
                {

                }
            }
            // Get account name for get User Groups
            else if (this.getUserGroups == true && !service.LogonAs.ToLower().Contains("localsystem") && !service.LogonAs.ToLower().Contains("networkservice") && !service.LogonAs.ToLower().Contains("localservice") && !UserList.Contains(service.LogonAs.ToLower()))
            {
                // The account is compared in lower case and matched by substring, so any name
                // containing localsystem, networkservice or localservice is treated as built-in;
                // others are stored lowercased once each, e.g. "DOMAIN\SvcAcct" becomes
                // "domain\svcacct".
                this.UserList.Add(service.LogonAs.ToLower());
            }
        }


        /// <summary>
        /// Get service binary path from registry
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private string GetServiceImagePath(string serviceName)
        {

            // The value is read through RegistryCollector, so it is also stored as a registry row,
            // then read back by its row id; absence or any failure yields an empty string.
            try
            {
                long registryValueId = _RegCollector.CollectValue(Path.Combine(RegServicesPath, serviceName),
                                                                   "ImagePath", 
                                                                   SystemView.Native);
                StRegValue registryValue = StRegValue.Lookup(_RegCollector.Db, registryValueId);

                if (StRegValue.IsPresent(registryValue))
                {                        
                    return registryValue.Value;
                }
            }
            catch { }

            return "";
        }


        /// <summary>
        /// Copies exit codes, process id and flags from the status query, cast to int; on failure
        /// the fields stay unset.
        /// </summary>
        private void SetServiceProcess(Service service, ServiceController serviceController)
        {
            try
            {
                Win.Service.SERVICE_STATUS_PROCESS status = Win.Service.GetProcessStatus(serviceController);
                service.ExitCode = (int)status.dwWin32ExitCode;
                service.ExitCodeSpecific = (int)status.dwServiceSpecificExitCode;
                service.ProcessId = (int)status.dwProcessId;
                service.ServiceFlag = (int)status.dwServiceFlags;
            }
            catch { }
        }


        /// <summary>
        /// The raw string is kept as ServiceBinaryFile, then split into file and arguments,
        /// normalised and expanded, and file details are collected when the result is a rooted
        /// path.
        /// </summary>
        private void SetServiceFile(Service service, string serviceBinaryPathName)
        {
            service.ServiceBinaryFile = serviceBinaryPathName;
            if (String.IsNullOrEmpty(serviceBinaryPathName))
            {
                return;
            }

            string serviceFile;
            string serviceArg;
            bool isNative = false;
            long fileId = 0;

            // driver
            if (serviceBinaryPathName.StartsWith(@"\??\"))
            {
                // Paths beginning with \??\ are kept whole with no arguments instead of being
                // split.
                serviceFile = serviceBinaryPathName;
                serviceArg = "";
            }
            else if (! Win.Path.SplitFileCmdLine(serviceBinaryPathName, out serviceFile, out serviceArg))
            {
                // If the command line cannot be split, the whole string is taken as the file with
                // no arguments.
                serviceFile = serviceBinaryPathName;
                serviceArg = "";
            }

            // \\SystemRoot\\System32\\.. ->  %SystemRoot%\System32\\..
            try
            {
                if (serviceFile.StartsWith(@"\systemroot\", StringComparison.OrdinalIgnoreCase))
                {
                    serviceFile = Sd.Framework.Win.SdPath.CorrectApiPathSpec(serviceFile);
                }
                else if (! Path.IsPathRooted(serviceFile))
                {
                    // Relative paths, such as the guessed system32\DRIVERS\name.sys, go through
                    // the same API path correction.
                    serviceFile = Sd.Framework.Win.SdPath.CorrectApiPathSpec(serviceFile);
                }
            }
            catch {}
            
            serviceFile = Win.Path.UnquoteSpaces(serviceFile);

            // Expansion comes after unquoting, so %SystemRoot% style variables in the file part
            // are resolved.
            serviceFile = Environment.ExpandEnvironmentVariables(serviceFile);

            service.ServiceFile = serviceFile;
            service.ServiceArg = serviceArg;

            // Save file if it is a rooted path.
            try
            {
                // fileId of 0 means no file was collected yet: on a 64-bit OS the native view is
                // tried first when the file exists there, otherwise the Api view is used and
                // IsNativePath is false.
                if (Path.IsPathRooted(serviceFile))
                {
                    // Get file from WOW.
                    if (App.Current.Architecture == Framework.SdOs.OsArchitecture.Os64)
                    {
                        if (FileInfoCollector.DoesFileExist(serviceFile, SystemView.Native))
                        {
                            fileId = _FileCollector.CollectFileInfo(serviceFile, SystemView.Native);
                            isNative = true;
                        }
                    }

                    if (fileId == 0)
                    {
                        fileId = _FileCollector.CollectFileInfo(serviceFile, SystemView.Api);
                        isNative = false;
                    }

                    service.FileId = fileId;
                    service.IsNativePath = isNative;
                }
            }
            catch {}
        }


        // List all services this service depends on and those that depend on it.
        // Write ServiceDependency Table
        private void WriteServiceDependency(ServiceController serviceController, out string usedByStr, out string dependsOnStr)
        {
            // UsedBy comes from DependentServices and DependOn from ServicesDependedOn; e.g. two
            // dependents A and B give UsedBy "A, B". If a property throws, that string stays
            // empty.
            ServiceController[] dependencies;

            StringBuilder usedBy = new StringBuilder();
            StringBuilder dependsOn = new StringBuilder();

            // A Service used by
            try
            {
                dependencies = serviceController.DependentServices;
                this.WriteServiceDependency(serviceController.ServiceName,
                                            dependencies,
                                            ServiceDependencyTbl.Type.UsedBy,
                                            usedBy);
            }
            catch { }

            // A Service depends on 
            try
            {
                dependencies = serviceController.ServicesDependedOn;
                this.WriteServiceDependency(serviceController.ServiceName,
                                            dependencies,
                                            ServiceDependencyTbl.Type.DependsOn,
                                            dependsOn);
            }
            catch { }

            usedByStr = usedBy.ToString();
            dependsOnStr = dependsOn.ToString();
        }


        /// <summary>
        /// The name is appended only after its row is written, so a dependency that fails is
        /// missing from both the table and the string.
        /// </summary>
        private void WriteServiceDependency(string serviceName, ServiceController[] dependList, ServiceDependencyTbl.Type dependType, StringBuilder strList)
        {
            foreach (ServiceController dependency in dependList)
            {
                try
                {
                    new ServiceDependency(serviceName, dependency.ServiceName, dependType).Write(this.Db);
                    if (strList.Length > 0)
                    {
                        strList.Append(", ");
                    }

                    strList.Append(dependency.ServiceName);
                }
                catch { }
            }
        }


        /// <summary>
        /// The flag is static and set before the views are built, so views are attempted once per
        /// process even if building them throws.
        /// </summary>
        private void WriteViews()
        {
            if (!_IsViewsWritten)
            {
                ObjectName name = new ObjectName(this);
                _IsViewsWritten = true;

                // driver and services view
                this.DriverView(name);
                this.ServicesView(name);
            }
        }


        /// <summary>
        /// Rows whose basic type is not Win32, including NotAvailable, go here, while ServicesView
        /// takes exactly the Win32 rows, so every service row shows in one of the two views.
        /// </summary>
        private void DriverView(ObjectName objectName)
        {
            Sql view = new Sql(this.Db, ServiceTbl.ToString());

            view.AddFields(this.DisplayFields());
            // File columns are joined in through the service's FileIdFK, which SetServiceFile
            // fills when it collects a file.
            FsFiles.DisplayFileColumns(view, ServiceTbl.FileIdFK, false);

            view.Where.And(ServiceTbl.ServiceTypeBasicI, SqlWhere.Operator.NotEqual, (int)ServiceTbl.ServiceTypeBasic.Win32);

            view.AddOrderBy(ServiceTbl.DisplayName_LTH, Sql.OrderBy.Ascending);

            ScGridView dvView = new ScGridView(view, objectName, @"Os_LT\Processes_LT\Drivers_LT");
            dvView.Write(this.Db);
        }


        private void ServicesView(ObjectName objectName)
        {
            
            Sql view = new Sql(this.Db, ServiceTbl.ToString());
            view.AddFields(this.DisplayFields());
            FsFiles.DisplayFileColumns(view, ServiceTbl.FileIdFK, false);

            view.Where.And(ServiceTbl.ServiceTypeBasicI, SqlWhere.Operator.Equal, (int)ServiceTbl.ServiceTypeBasic.Win32);


            view.AddOrderBy(ServiceTbl.DisplayName_LTH, Sql.OrderBy.Ascending);
            ScGridView gvView = new ScGridView(view, objectName, @"Os_LT\Processes_LT\Services_LT");
            gvView.Write(this.Db);
        }


        /// <summary>
        /// Column list shared by both views, so they show the same columns in the same order.
        /// </summary>
        private Field[] DisplayFields()
        {
            return new Field[] { ServiceTbl.DisplayName_LTH,
                                 ServiceTbl.ServiceName_LTH,
                                 ServiceTbl.LogonAs_LTH,
                                 ServiceTbl.StartMode_LTHD,
                                 ServiceTbl.Status_LTHD,
                                 ServiceTbl.ExitCode_LTH,
                                 ServiceTbl.ServiceTypeBasic_LTHD,
                                 ServiceTbl.DependOn_LTH,
                                 ServiceTbl.UsedBy_LTH };
        }


        /// <summary>
        /// GetServiceImagePath appends the service name to this key to read its ImagePath value.
        /// </summary>
        private const string RegServicesPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services";

        //private collected artifact db identities
        private bool addNameToSource;
        private FileInfoCollector _FileCollector;
        private RegistryCollector _RegCollector;
        /// <summary>
        /// Shared by every instance; see WriteViews.
        /// </summary>
        static private bool _IsViewsWritten = false;
        /// <summary>
        /// Lowercased service name to written row id, shared by every instance; nothing here clears
        /// it, so later runs skip services already written.
        /// </summary>
        static private Dictionary<string, long> _CollectedService = new Dictionary<string, long>();

        internal ScUserGroups _ScUserGroups;
        /// <summary>
        /// Lowercased logon accounts gathered during one Run and cleared at its end.
        /// </summary>
        internal List<string> UserList;

    }


    public class ServiceInfo
    {
        /// <summary>
        /// Queries the Status column of the row whose ServiceName equals the given name; any
        /// exception yields NotAvailable.
        /// </summary>
        public static ServiceTbl.ServiceStatus LookupServiceStatus(Db db, string serviceName)
        {
            try
            {
                Sql<ServiceTbl> table = new Sql<ServiceTbl>(db);
                table.AddFields(new Field[] { ServiceTbl.StatusI });
                table.Where.And(ServiceTbl.ServiceName_LTH, SqlWhere.Operator.Equal, serviceName);

                ServiceTbl.ServiceStatus status = table.ExecuteScalar<ServiceTbl.ServiceStatus>();

                return status;
            }
            catch (Exception)
            { }

            return ServiceTbl.ServiceStatus.NotAvailable;
        }
    }

    public class SystemForSupport : Collector
    {
       /// <summary>
       /// Runs nine collectors in a fixed order with one shared ObjectName and this collector as
       /// parent, and reports Succeeded without checking their results.
       /// </summary>
       public override SdCmdTbl.Status Run()
        {
            ObjectName objName = new ObjectName();

            new NetConnections().DirectCmd(objName, this);
            new ScProcessAll().DirectCmd(objName, this);
            // The parameterless constructor is used, so user-group collection is on for this run.
            new ScServicesAll().DirectCmd(objName, this);
            new ScSessions().DirectCmd(objName, this);
            new ScNetShares().DirectCmd(objName, this);
            new ScMsiProducts().DirectCmd(objName, this);

            new ScTerminalServices().DirectCmd(objName, this);
            new DcScheduledTasks().DirectCmd(objName, this);
            new ScNetStats().DirectCmd(objName, this);

            return SdCmdTbl.Status.Succeeded;

       }
    }

    public class TerminalServices : Alvovio.Diag.Tables.DbVarClass<TerminalServices>
    {
        /// <summary>
        /// The aliases share numbers: Remote and Rdp equal RemoteDesktop (1), Application and
        /// AppServer equal ApplicationServer (2), so any alias stores the same value.
        /// </summary>
        public enum ModeType
        {
            NotAvailable = 0,
            RemoteDesktop = 1,
            ApplicationServer = 2,
            Remote = RemoteDesktop,
            Rdp = RemoteDesktop,
            Application = ApplicationServer,
            AppServer = ApplicationServer
        }

        protected override string Dll
        {
            get { return "Os.dll"; }
        }

        public ModeType Mode { get; set; }
        public string Session { get; set; }
        public bool IsLoginEnabled { get; set; }
        public bool IsDenyTsConnections { get; set; }
        public bool IsDeleteTempDirsOnExit { get; set; }
        public bool IsPerSessionTempDir { get; set; }
    }


    // Return whether this system is a TS server and if so what kind
    public class ScTerminalServices : Collector
    {
        /// <summary>
        /// Detects terminal-server support from the version suite mask, reads its registry
        /// settings, and writes one record and its view in a transaction; any exception rolls back
        /// and returns Failed.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            TerminalServices termServices = new TerminalServices();

            try
            {
                Alvovio.Diag.Framework.WinApi.OsApi.OSVERSIONINFOEX osVerInfo;
                osVerInfo = new Sd.Framework.WinApi.OsApi.OSVERSIONINFOEX(true);

                // Terminal-server details are gathered only on the NT platform with the
                // TerminalServices suite bit set; otherwise Mode is NotAvailable and the other
                // fields keep their defaults.
                if (Win.OsApi.GetVersionEx(ref osVerInfo)
                    && osVerInfo.dwPlatformId == Win.OsApi.PlatformId.Nt
                    && (osVerInfo.wSuiteMask & (ushort)Win.OsApi.VersionSuites.TerminalServices) != 0)
                {
                    // check whether Remote Desktop or Terminal Services
                    if ((osVerInfo.wSuiteMask & (ushort)Win.OsApi.VersionSuites.SingleUserTS) == (ushort)Win.OsApi.VersionSuites.SingleUserTS)
                    {
                        termServices.Mode = TerminalServices.ModeType.RemoteDesktop;
                    }
                    else
                    {
                        termServices.Mode = TerminalServices.ModeType.ApplicationServer;
                    }

                    // Finally, get its settings
                    try
                    {
                        // A Win32Exception while reading the key is caught here, so the detected
                        // mode is still written without the settings.
                        Sd.Framework.Win.RegPath registryPath = new Sd.Framework.Win.RegPath(@"HKLM\System\CurrentControlSet\Control\Terminal Server");
                        Sd.Framework.Win.RegKey termServiceReg = Sd.Framework.Win.RegKey.Open(registryPath, SystemView.Native);
                        if (termServiceReg != null)
                        {
                            termServices.IsDenyTsConnections = termServiceReg.GetBoolValue("fDenyTSConnections", false);
                           
                            // Login is reported as enabled exactly when connections are not
                            // denied.
                            termServices.IsLoginEnabled = ! termServices.IsDenyTsConnections;
                            termServices.IsDeleteTempDirsOnExit = termServiceReg.GetBoolValue("DeleteTempDirsOnExit", false);
                            termServices.IsPerSessionTempDir = termServiceReg.GetBoolValue("PerSessionTempDir", false);

                            // SESSIONNAME may be unset, in which case the session is reported as
                            // Console.
                            termServices.Session = Environment.GetEnvironmentVariable("SESSIONNAME");
                            if (termServices.Session == null)
                            {
                                termServices.Session = "Console";
                            }

                            termServiceReg.Close();
                        }
                    }
                    catch (Win32Exception) { }
                }
                else
                {
                    termServices.Mode = TerminalServices.ModeType.NotAvailable;
                }

                // The record and its view are written together, so a failure in either rolls both
                // back.
                Sql.TransactionBegin(this.Db);
            
                termServices.Write(this.Db);

                ScVarClassView view = new ScVarClassView(this.Source, @"Os_LT\Info_LT\TerminalServer_LT", termServices.GetType().ToString());

                view.Write(this.Db);
                
                Sql.TransactionEnd(this.Db);

                return SdCmdTbl.Status.Succeeded;
            }
            catch (Exception) 
            {
                Sql.TransactionRollBack(this.Db);
            }

            return SdCmdTbl.Status.Failed;
        }    
   
    }
}

/*
 * Wraps the admin service's single streaming call into one typed getter per kind of stored data.
 * Each getter fills a DbStreamRequest, mainly its DataType plus any filter fields, and sends it
 * through the proxy given to the constructor. It then reads the returned stream with one shared
 * BinaryFormatter and casts the result to the expected contract type. That formatter carries a
 * nested binder that rejects any type outside the contract assembly, enums and a short list of
 * core framework types, so every getter is bound by the same type filter. No results are cached,
 * so each call makes a new round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtcAdminDatabase;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using AtcDataContracts;

namespace ATC_Admin.BusinessClasses
{
    /*
     * This class is used as the data access layer (DAL) for the admin client application.
     * 
     * More specifically, this class wraps the streaming service into much more user friendly methods.
     */
    public class ServiceDAL : IAdminClientDal, IDisposable
    {

        /// <summary>
        /// Supplied by the constructor and never replaced; every getter makes exactly one DbStream
        /// call through it per invocation.
        /// </summary>
        private IAdminClientStreamService mStreamProxy;
        /// <summary>
        /// One instance serves every getter, and its binder is attached once in the constructor, so
        /// all reads share the same type filter.
        /// </summary>
        private BinaryFormatter mFormatter; //used to deserialize the memory streams that the client service returns

        /// <summary>
        /// The proxy is stored without a null check, so a null proxy only shows up as a
        /// NullReferenceException on the first getter call.
        /// </summary>
        public ServiceDAL(IAdminClientStreamService serviceProxy)
        {

            mFormatter = new BinaryFormatter();
            // The binder is set before any Deserialize can run; without it the formatter would
            // load whatever type the stream names.
            mFormatter.Binder = new ContractTypeBinder();
            mStreamProxy = serviceProxy;
        }

        //limits the types that can be read from the service streams to the data contracts, their enums and basic framework types
        private sealed class ContractTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Joins the names into an assembly-qualified name. Because throwOnError is false, an
            /// unknown type comes back as null and gets the same SerializationException as a type
            /// that is found but not allowed.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in stream: " + typeName);
                return type;
            }

            /// <summary>
            /// Checks run in order and the first match decides. For example,
            /// List&lt;WcfEmployee&gt; passes the generic-argument check because WcfEmployee is in
            /// the contract assembly, and then List&lt;&gt; itself passes through the namespace
            /// rule. Nullable&lt;DateTime&gt; passes the argument check and then the
            /// Nullable&lt;&gt; rule.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                // An array is judged only by its element type, so WcfTool[] is allowed exactly
                // when WcfTool is, and nested arrays recurse down to the innermost element.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                // This check can only reject. A generic type whose arguments all pass still has to
                // clear the checks that follow.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed)) return false;
                // The enum test comes before the assembly test, so an enum from any assembly is
                // accepted.
                if (type.Assembly == typeof(WcfEmployee).Assembly || type.IsEnum) return true;
                // Every remaining type must come from the same core assembly as object, which
                // shuts out third-party and application types.
                if (type.Assembly != typeof(object).Assembly) return false;
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(DateTimeOffset) || type == typeof(Guid))
                    return true;
                // The namespace rule covers List<T> and any other type declared in
                // System.Collections.Generic. Nullable<T> is matched through its generic
                // definition because it lives in System.
                return type.Namespace == "System.Collections.Generic" ||
                       (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
            }
        }



        /// <summary>
        /// Does nothing. In particular, the proxy passed to the constructor is not closed or
        /// disposed here, so whoever created it keeps responsibility for it.
        /// </summary>
        public void Dispose()
        {
           
        }



        //gets a List of Employees queried from the database
        public List<WcfEmployee> GetEmployees()
        {
            Stream tempStream = null;

            // Only DataType is set. The filter fields SerialNumber, IdNumber, StartTime and
            // EndTime stay at their defaults for this request.
            var request = new DbStreamRequest() {DataType = DbStreamDataType.Employees};


            // The returned stream holds one serialized object graph, which is read in a single
            // Deserialize call.
            tempStream = mStreamProxy.DbStream(request);

            // Two things can fail here. A type outside the binder's allowed set throws
            // SerializationException during the read, and a graph of a different type than
            // List<WcfEmployee> throws InvalidCastException at the cast.
            List<WcfEmployee> returnedEmployees = (List<WcfEmployee>)mFormatter.Deserialize(tempStream);

            // Closed only after the full graph has been read into memory, so the returned list
            // does not depend on the stream.
            tempStream.Close();

            return returnedEmployees;
        }



        /// <summary>
        /// Sends the same Employees request as GetEmployees, so both methods receive and cast the
        /// same payload.
        /// </summary>
        public List<WcfEmployee> GetEmployeesNoRelationships()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.Employees };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfEmployee> returnedEmployees = (List<WcfEmployee>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedEmployees;
        }




        /// <summary>
        /// Employees_Boxes selects the employee-to-box pairs, which come back as WcfEmployeeBoxes.
        /// </summary>
        public List<WcfEmployeeBoxes> GetEmployeesBoxesInSystem()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.Employees_Boxes };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfEmployeeBoxes> returnedEmployeeBoxes = (List<WcfEmployeeBoxes>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedEmployeeBoxes;
        }

        /// <summary>
        /// Employees_Groups results are read as WcfEmployeeGroups, even though the local variable
        /// is named for boxes.
        /// </summary>
        public List<WcfEmployeeGroups> GetEmployeesGroupsInSystem()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.Employees_Groups };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfEmployeeGroups> returnedEmployeeBoxes = (List<WcfEmployeeGroups>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedEmployeeBoxes;
        }


        //gets a List of Tools queried from the database
        public List<WcfTool> GetTools()
        {
            Stream tempStream = null;

            // No filter fields are set, unlike the overload below, which narrows the request by
            // serial number.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Tools };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfTool> returnedTools = (List<WcfTool>) mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedTools;
        }




        //gets a List of Tools queried from the database
        public List<WcfTool> GetTools(string serialNumber)
        {
            Stream tempStream = null;

            // The serial number is passed through unchecked, so a null or empty value reaches the
            // service as is, together with the ToolsForSerialNumber selector.
            var request = new DbStreamRequest()
            {
                DataType = DbStreamDataType.ToolsForSerialNumber, SerialNumber = serialNumber
            };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfTool> returnedTools = (List<WcfTool>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedTools;
        }



        //gets a List of Devices queried from the database
        public List<WcfDevice> GetDevices()
        {
            Stream tempStream = null;

            // Devices selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Devices };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfDevice> returnedDevices = (List<WcfDevice>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedDevices;
        }


     


        //gets a List of Groups queried from the database
        public List<WcfGroup> GetGroups()
        {
            Stream tempStream = null;

            // Groups selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Groups };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfGroup> returnedGroups = (List<WcfGroup>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedGroups;
        }


        //gets a List of Locations queried from the database that are parents 
        public List<WcfLocation> GetParentLocations()
        {
            Stream tempStream = null;

            // ParentLocations and ChildLocations both return WcfLocation lists; only the DataType
            // tells the service which set to return.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.ParentLocations };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocation> returnedLocations = (List<WcfLocation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedLocations;
        }

        //gets a List of Locations queried from the database that are children
        public List<WcfLocation> GetChildLocations()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.ChildLocations };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocation> returnedLocations = (List<WcfLocation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedLocations;
        }

        //gets a List of tool aliases from the tool_alias table
        public List<WcfToolAlias> GetToolAliases()
        {
            Stream tempStream = null;

            // ToolAliases selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.ToolAliases };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfToolAlias> returnedToolAliases = (List<WcfToolAlias>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedToolAliases;
        }

     

        public List<WcfEventLog> GetEventLogs(DateTime? startDate, DateTime? endDate)
        {
            Stream tempStream = null;

            // Either date may be null and is forwarded unchanged as StartTime or EndTime. How an
            // open bound is treated is decided by the service.
            var request = new DbStreamRequest()
            {
                DataType = DbStreamDataType.Events, StartTime = startDate, EndTime = endDate
            };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfEventLog> returnedEventLogs = (List<WcfEventLog>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedEventLogs;
        }


        public WcfAdminParameters GetAdminParameters()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.AdminParameters };

            tempStream = mStreamProxy.DbStream(request);

            // Unlike most getters, the stream holds a single WcfAdminParameters object rather than
            // a list.
            WcfAdminParameters returnedParameters = (WcfAdminParameters)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedParameters;
        }

        //gets all of the tool to cabinet associations
        public List<WcfLocationDeviceAssociation> GetLocationDeviceAssociations()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.Locations_Devices };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocationDeviceAssociation> deviceLocations = (List<WcfLocationDeviceAssociation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return deviceLocations;
        }


        //gets all of the group to cabinet associations
        public List<WcfLocationGroupAssociation> GetLocationGroupAssociations()
        {
            Stream tempStream = null;

            // Locations_Groups selector; the results are WcfLocationGroupAssociation rows.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Locations_Groups };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocationGroupAssociation> groupLocations = (List<WcfLocationGroupAssociation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return groupLocations;
        }


        //gets all of the location to location associations
        public List<WcfLocationLocationAssociation> GetLocationLocationAssociations()
        {
            Stream tempStream = null;

            // Locations_Locations selector; the results are WcfLocationLocationAssociation rows.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Locations_Locations };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocationLocationAssociation> locationCabinets = (List<WcfLocationLocationAssociation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return locationCabinets;
        }

        //gets all of the group to device associations
        public List<WcfGroupDeviceAssociation> GetGroupDeviceAssociations()
        {
            Stream tempStream = null;

            // Groups_Devices selector; the results are WcfGroupDeviceAssociation rows.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Groups_Devices };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfGroupDeviceAssociation> groupDevices = (List<WcfGroupDeviceAssociation>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return groupDevices;
        }


        //Gets the employee profile information to associate with event logs in the event log form
        public List<WcfProfileData> GetDeviceProfiles()
        {
            Stream tempStream = null;

            // DeviceProfiles and AdminProfiles both return WcfProfileData; only the DataType
            // selects which profiles come back.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.DeviceProfiles };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfProfileData> profiles = (List<WcfProfileData>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return profiles;
        }

        public List<WcfProfileData> GetAdminProfiles()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.AdminProfiles };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfProfileData> profiles = (List<WcfProfileData>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return profiles;
        }


        public List<WcfNotification> GetNotifications()
        {
            Stream tempStream = null;

            // Notifications selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Notifications };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfNotification> returnedNotifications = (List<WcfNotification>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedNotifications;
        }





        public WcfRoiCoordinates GetRoiFromEventId(int eventId)
        {


            Stream tempStream = null;

            // The event id travels in the generic IdNumber field of the request.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.RoiForEventId, IdNumber = eventId };

            tempStream = mStreamProxy.DbStream(request);

            WcfRoiCoordinates returnedCoordinates = (WcfRoiCoordinates) mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedCoordinates;

        }

        #region INFORMATION_FORENSICS
        /// <summary>
        /// The tool argument is dereferenced without a check, so passing null throws
        /// NullReferenceException before any request is sent.
        /// </summary>
        public WcfRoiCoordinates GetRoiFromToolIdentifier(ToolIdentifier tool)
        {

            Stream tempStream = null;

            // Both the serial number and ToolId are sent, so the service receives the tool's full
            // identifier.
            var request = new DbStreamRequest()
            {
                DataType = DbStreamDataType.RoiForToolIdentifier,
                SerialNumber = tool.SerialNumber,
                IdNumber = tool.ToolId
            };

            tempStream = mStreamProxy.DbStream(request);

            WcfRoiCoordinates returnedCoordinates = (WcfRoiCoordinates)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedCoordinates;

        }

        public WcfRoiCoordinates GetRoiForForensics(RoiRequestParams roi)
        {
            Stream tempStream = null;

            // The event time goes into EndTime while StartTime stays unset, so the service gets
            // only one time bound.
            var request = new DbStreamRequest()
            {
                DataType = DbStreamDataType.RoiForForensics,
                IdNumber = roi.ToolId,
                SerialNumber = roi.SerialNumber,
                EndTime = roi.eventTime
            };

            tempStream = mStreamProxy.DbStream(request);

            WcfRoiCoordinates returnedCoordinates = (WcfRoiCoordinates)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return returnedCoordinates;
        }




        #endregion

        public List<string> GetDomainsInSystem()
        {
            Stream tempStream = null;

            var request = new DbStreamRequest() { DataType = DbStreamDataType.Domains };

            tempStream = mStreamProxy.DbStream(request);

            // List<string> passes the binder because both List<> and string come from the core
            // assembly.
            List<string> domains = (List<string>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return domains;

        }


        public List<WcfLocalFileServer> GetLocalFileServers()
        {
            Stream tempStream = null;

            // LocalFileServers selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.LocalFileServers };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfLocalFileServer> servers = (List<WcfLocalFileServer>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return servers;
        }

        public List<WcfToolOriginalPartNumbers> GetWcfOriginalPartNumbers()
        {
            Stream tempStream = null;

            // OriginalPartNumbers selector; the results are WcfToolOriginalPartNumbers.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.OriginalPartNumbers };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfToolOriginalPartNumbers> origParts = (List<WcfToolOriginalPartNumbers>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return origParts;
        }

        public List<WcfStatusType> GetStatusTypes()
        {
            Stream tempStream = null;

            // StatusTypes selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.StatusTypes};

            tempStream = mStreamProxy.DbStream(request);

            List<WcfStatusType> statusTypes = (List<WcfStatusType>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return statusTypes;
        }

        public List<WcfReport> GetReports()
        {
            Stream tempStream = null;

            // Reports selector; the result is read as WcfReport even though the local variable is
            // named statusTypes.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Reports };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfReport> statusTypes = (List<WcfReport>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return statusTypes;
        }

        public List<WcfZone> GetZones()
        {
            Stream tempStream = null;

            // Zones selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.Zones };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfZone> zones = (List<WcfZone>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return zones;
        }

        public List<WcfScheduledReport> GetScheduledReports()
        {
            Stream tempStream = null;

            // ScheduledReports selector with no filters.
            var request = new DbStreamRequest() { DataType = DbStreamDataType.ScheduledReports };

            tempStream = mStreamProxy.DbStream(request);

            List<WcfScheduledReport> reports = (List<WcfScheduledReport>)mFormatter.Deserialize(tempStream);

            tempStream.Close();

            return reports;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using AtcDataContracts;

namespace AtcSystemService
{
    // NOTE: If you change the interface name "IAtcCommunicationService" here, you must also update the reference to "IAtcCommunicationService" in Web.config.
    [ServiceContract]
    public interface IAtcCommunicationService
    {
        /// <summary>
        /// Currently this is just a place holder and will answer 
        /// the software version of the admin portion.  It makes 
        /// sense if we move forward with other front ends as we
        /// don't always know where the communication is coming from.
        /// 
        /// However, this maynot display the debug version.
        /// </summary>
        [OperationContract]
        string GetSoftwareVersion();

        /// <summary>
        ///    Requests a list of all the box serial numbers that are known in the ATC system.
        /// </summary>
        /// <returns>A list of box serial numbers</returns>
        [OperationContract]
        string[] GetBoxSerialNumbersInSystem();

        /// <summary>
        /// The purpose of this call is to get full detailed information about one specific box.
        /// </summary>
        /// <param name="serialNumber">The serial number of the box that the detailed information is being requested about.</param>
        /// <returns>The box properties are populated with the detailed information.</returns>
        [OperationContract]
        AtcBox GetBoxFromSerialNumber(string serialNumber);

        /// <summary>
        /// Retrieves the list of all of the boxes that are known by the ATC system
        /// </summary>
        /// <returns>Array of strings that consists of all the ids of the boxes.</returns>
        [OperationContract]
        string[] GetBoxIdsInSystem();

        /// <summary>
        /// The purpose of this call is to get full detailed information about one specific box.
        /// </summary>
        /// <param name="boxId">The box id of the box that the detailed information is being requested about.</param>
        /// <returns>The box properties are populated with the detailed information.</returns>
        [OperationContract]
        AtcBox GetBoxFromBoxId(string boxId);

        /// <summary>
        /// The purpose of this call is to get full detailed information about all the boxes that have tools issued from them.X
        /// </summary>
        /// <returns> - An array of AtcBox objects consisting of all of the boxes that have tools issued from them.</returns>
        [OperationContract]
        AtcBox[] GetBoxesWithIssuedTools();

        /// <summary>
        /// The purpose of this call is to get status information about all the boxes known to the system.
        /// </summary>
        /// <param name="onlineOnly">True - return only information on boxes that are online. False - return information on all boxes.</param>
        /// <returns>Populated with information about the status of the boxes in the system.</returns>
        [OperationContract]
        AtcBoxStatus[] GetBoxStatuses(bool onlineOnly);

        /// <summary>
        /// The purpose this call is to retrieve the full detailed information about all the tools that are in a specific box.
        /// </summary>
        /// <param name="serialNumber">The serial number of the box that the information is being requested about.</param>
        /// <returns>- The tool properties are populated with the detailed information.</returns>
        [OperationContract]
        AtcTool[] GetToolsInBox(string serialNumber);

        /// <summary>
        /// The purpose this call is to retrieve the full detailed information about all the tools that are in a specific box.
        /// </summary>
        /// <param name="boxId">The box id of the box that the information is being requested about.</param>
        /// <returns>- The tool properties are populated with the detailed information.</returns>
        [OperationContract]
        AtcTool[] GetToolsInBoxForBoxId(string boxId);

        /// <summary>
        /// The purpose of this call is to update the custodian, transaction employee, or status of a tool, This will update the box’s tool table.
        /// What fields are to be updated is specified by setting the boolean flags in the tool object. The updating employee is specified by the 
        /// ID field of the transaction employee object. The operation will fail if the update flag for custodian is set and the custodian object ID 
        /// refers to an employee that doesn’t exist, or if the operation flag for the update status is set and the specified status doesn’t exist. 
        /// The operation will fail silently if the tool id doesn’t exist.
        /// </summary>
        /// <param name="tool">Required fields to set are as follows; Box Serial Number, Tool Local Id, and Employee
        /// Used to update its own box's tool table - Note: is availability is set, it will update Deactivated status for you
        /// It will not change the touch if the bool is set to true. It is recommended that you do not directly
        /// change this status and when you know the number of sweeps an automatic routine will update this for you. This value will always be updated.</param>
        /// <returns>True - The call succeeds. False - An error has occurred.</returns>
        /// 
        [OperationContract]
        bool UpdateTool(AtcTool tool, int atcEmployeeId);

        /// <summary>
        /// Operates like UpdateTool, except instead of ATC Employee ID, it uses the
        /// employee number as the identifier for the employee making the request.
        /// </summary>
        /// <param name="tool"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateToolByEmployeeNumber(AtcTool tool, string employeeNumber);

        /// <summary>
        /// Unlike UpdateTool and UpdateToolByEmployeeNumber, no requesting employee is passed. A
        /// WCF contract cannot hold two operations with one name unless Name is set, so each
        /// variant needs its own method name.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateTool(AtcTool tool);

        /// <summary>
        /// serialNumber is a reference type and employeeId and statusId are nullable, so any of the
        /// three may arrive as null. Parameter names become element names in the message, so
        /// renaming one breaks existing clients even if the type is kept.
        /// </summary>
        [OperationContract]
        AtcToolWithStatus[] GetToolsWithStatuses(String serialNumber, int? employeeId, int? statusId);

        /// <summary>
        /// A tool is addressed by its local id together with the serial number of its box, the same
        /// pair GetTool takes. Success or failure comes back only through the bool.
        /// </summary>
        [OperationContract]
        bool SetToolStatus(int toolId, string serialNumber, int atcEmployeeId, int statusId);

        /// <summary>
        /// Operates just like SetToolStatus, except the employee number is used as the identifier
        /// instead of the ATC Employee ID.
        /// </summary>
        /// <param name="toolId">The Local ID of the tool.</param>
        /// <param name="boxId">Serial Number of the box the tool exists in.</param>
        /// <param name="employeeNumber">The employee number of the employee making the request.</param>
        /// <param name="statusId">The ID of the status to set.</param>
        /// <returns>True for success, false for failure.</returns>
        [OperationContract]
        bool SetToolStatusByEmployeeNumber(int toolId, string boxId, string employeeNumber, int statusId);

        /// <summary>
        /// Same arguments as SetToolStatus, minus the ATC id of the requesting employee.
        /// </summary>
        [OperationContract]
        bool AnonymousSetToolStatus(int toolId, string serialNumber, int statusId);

        /// <summary>
        /// Takes the same four arguments in the same order as SetToolStatus, so the two calls are
        /// easy to swap by mistake.
        /// </summary>
        [OperationContract]
        bool RemoveToolStatus(int toolId, string serialNumber, int atcEmployeeId, int statusId);

        /// <summary>
        /// Operates just like RemoveToolStatus, except the employee number is used as the identifier
        /// instead of the ATC Employee ID.
        /// </summary>
        /// <param name="toolId">The Local ID of the tool.</param>
        /// <param name="boxId">Serial Number of the box the tool exists in.</param>
        /// <param name="employeeNumber">The employee number of the employee making the request.</param>
        /// <param name="statusId">The ID of the status to remove.</param>
        /// <returns>True for success, false for failure.</returns>
        [OperationContract]
        bool RemoveToolStatusByEmployeeNumber(int toolId, string boxId, string employeeNumber, int statusId);

        /// <summary>
        /// Same arguments as RemoveToolStatus, minus the ATC id of the requesting employee.
        /// </summary>
        [OperationContract]
        bool AnonymousRemoveToolStatus(int toolId, string serialNumber, int statusId);
        
        /// <summary>
        /// The purpose of this call is to get full detailed information about one specific tool.
        /// </summary>
        /// <param name="toolId">The Tools LocalId that can be used directly with the controller.</param>
        /// <param name="serialNumber">The serial number of the box the tool existed in at the time of the fetch.</param>
        /// <returns>full info on the tool as it was stored at the last sweep.</returns>
        [OperationContract]
        AtcTool GetTool(int toolId, string serialNumber);

        /// <summary>
        /// This will return the information about the tool and be stored in the admin software.
        /// You won’t know the status of the item.
        /// </summary>
        /// <param name="toolId"></param>
        /// <param name="boxId"></param>
        /// <returns></returns>
       [OperationContract]
        AtcTool GetToolByBoxId(int toolId, string boxId);

        /// <summary>
        /// The array result allows more than one tool per part number. includeDeactivated is the
        /// only filter besides the part number.
        /// </summary>
        [OperationContract]
        AtcTool[] GetToolsByPartNumber(string partNumber, bool includeDeactivated);

        /// <summary>
        /// Takes no arguments, so there is no filter or paging.
        /// </summary>
        [OperationContract]
        AtcToolAlias[] GetToolAliases();

        /// <summary>
        /// The purpose of this call is to get the user defined field setting. Currently there are 2 and they must both be the same value.
        /// </summary>
        /// <returns>An array with 2 string elements.</returns>
        [OperationContract]
        string[] GetUserDefinedToolFields();

        /// <summary>
        /// This method tells you what all the tools are that are checked out from the specified box.
        /// </summary>
        /// <param name="serialNumber">The box to get the list from.</param>
        /// <returns></returns>
        [OperationContract]
        AtcIssuedTool[] GetIssuedTools(String serialNumber);

        /// <summary>
        /// This method tells you what all the tools are that are checked out from the specified box.
        /// This calls all the contents as tools without detail alias or anything.
        /// </summary>
        /// <param name="serialNumber">The box to get the list from.</param>
        /// <returns></returns>
        [OperationContract]
        AtcTool[] GetIssuedToolsAsAtcTools(String serialNumber);

        /// <summary>
        /// This method tells you what all the tools are that are checked out by the specified employee.
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns>The result will be an array of AtcIssuedTool objects.  These objects have the normal index information
        /// for the tool.  They are put into a class of inheritance for additional index information such and the box that
        /// the tool is in.</returns>
        [OperationContract]
        AtcIssuedTool[] GetIssuedToolsForEmployee(int employeeId);

        /// <summary>
        /// This will return the issued tools for the boxid specified.
        /// </summary>
        /// <param name="boxId"></param>
        /// <returns></returns>
        [OperationContract]
        AtcIssuedTool[] GetIssuedToolsByBoxId(string boxId);

        /// <summary>
        /// This method gets the list of Atc system parameters and their boolean (enabled/disabled) current state.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        AtcEnum[] GetAtcSystemBooleanParametersEnum();

        /// <summary>
        /// This method gets the current value of an ATCSystem boolean parameter (enabled/disabled). 
        /// </summary>
        /// <param name="atcSystemParameter"></param>
        /// <returns></returns>
        [OperationContract]
        AtcSystemParameter GetAtcSystemParameter(int atcSystemParameter);

        /// <summary>
        /// This method sets the value atc system boolean parameter (enabled/disabled).
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool SetAtcSystemBooleanParameter(int atcSystemParameter, bool value, int employeeId);

        /// <summary>
        /// atcSystemParameter is a plain int, so nothing in the contract limits it to the values
        /// listed by GetAtcSystemBooleanParametersEnum.
        /// </summary>
        [OperationContract]
        bool AnonymousSetAtcSystemBooleanParameter(int atcSystemParameter, bool value);


        /// <summary>
        /// This method operates like UpdateTool, except it sets the Custodian employee Id field explicitly instead of setting it as a flag value.
        /// The custodian employee Id field also becomes the transaction employee Id in the log events.
        /// </summary>
        /// <param name="toolId">Local id of the tool.</param>
        /// <param name="serialNumber">Serial number of the box the tool exists in.</param>
        /// <param name="newCustodianEmployeeId">The new employee id of the custodian.</param>
        /// <param name="employeeId">The employee id of the employee making the request.</param>
        /// <returns>True for success.</returns>
        [OperationContract]
        bool ChangeToolCustody(int toolId, String serialNumber, int newCustodianEmployeeId, int employeeId);

        /// <summary>
        /// Same as ChangeToolCustody without the id of the employee making the request.
        /// newCustodianEmployeeId is still required.
        /// </summary>
        [OperationContract]
        bool AnonymousChangeToolCustody(int toolId, String serialNumber, int newCustodianEmployeeId);

        /// <summary>
        /// This method returns the current list of employees on the Atc system.
        /// </summary>
        /// <param name="getDeactivated">If true, deactivated employees are included.</param>
        /// <returns>An array of employees.</returns>
        [OperationContract]
        AtcEmployee[] GetEmployees(bool getDeactivated);

        /// <summary>
        /// This method returns the current list of employees on the Atc system, that
        /// have at least one tool checked out.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        AtcEmployee[] GetEmployeesWithIssuedTools();

        /// <summary>
        /// This method tells you information about a specified employee, based on the employee ID.
        /// </summary>
        /// <param name="employeeId">The id of the employee you wish to retrieve information about.</param>
        /// <returns>The employee properties object is updated.</returns>
        [OperationContract]
        AtcEmployee GetEmployee(int employeeId);

        /// <summary>
        /// This method tells you information about a specified employee, based on the employee number.
        /// </summary>
        /// <param name="employeeNumber">The number of the employee you wish to retrieve information about.</param>
        /// <returns></returns>
        [OperationContract]
        AtcEmployee GetEmployeeByEmployeeNumber(string employeeNumber);

        /// <summary>
        /// Updates the employee specified by the locallyUniqueId value in the employee object, with any updated fields.
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateEmployee(AtcEmployee employee, int atcEmployeeId);

        /// <summary>
        /// Operates like UpdateEmployee, except the employee number is used as the identifier for both the employee
        /// being updated as well as for the employee making the request.  Updates the employee specified by the 
        /// employee number in the employee object.
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateEmployeeByEmployeeNumber(AtcEmployee employee, string employeeNumber);

        /// <summary>
        /// Unlike UpdateEmployee, no requesting employee is passed. The employee object is the only
        /// argument.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateEmployee(AtcEmployee employee);

        /// <summary>
        /// Adds the list of new employees specified.
        /// </summary>
        /// <param name="employees"></param>
        /// <returns></returns>
        [OperationContract]
        AtcEmployee[] AddEmployees(AtcEmployee[] employees, int atcEmployeeId);

        /// <summary>
        /// Operates like AddEmployees, except the employee number is used as the identifier for the
        /// employee making the request.
        /// </summary>
        /// <param name="employees"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        AtcEmployee[] AddEmployeesByEmployeeNumber(AtcEmployee[] employees, string employeeNumber);

        /// <summary>
        /// Like AddEmployees with no requesting employee. The result is still an array of
        /// AtcEmployee rather than a bool.
        /// </summary>
        [OperationContract]
        AtcEmployee[] AnonymousAddEmployees(AtcEmployee[] employees);

        /// <summary>
        /// Gets the list of profile:box-button associations. 
        /// The parameters are optional.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract]
        AtcEmployeeBoxProfileData[] GetEmployeeBoxProfiles(AtcEmployeeBoxProfileData filter);
        
        /// <summary>
        /// Gets the list of profile:box-button associations.(Returned Data Object has shortened name i.e. commonData)
        /// The parameters are optional.(combines Employee First,Last and Box Desc)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract]
        AtcEmployeeBoxProfileCommonData[] GetEmployeeBoxCommonProfiles(AtcEmployeeBoxProfileCommonData filter);


        /// <summary>
        /// Updates the list of profile:box-button associations.  
        /// If the profile id is listed and tool id is set as -26 groups in the alritra parameters, this operation 
        /// updates the associations for the entire group.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateEmployeeBoxProfile(UpdateAtcEmployeeBoxProfileData[] data, int atcEmployeeId);

        /// <summary>
        /// Same array argument as UpdateEmployeeBoxProfile, with no requesting employee id.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateEmployeeBoxProfile(UpdateAtcEmployeeBoxProfileData[] data);

        /// <summary>
        /// Counterpart of UpdateEmployeeBoxProfile for the shortened common-data records that
        /// GetEmployeeBoxCommonProfiles returns.
        /// </summary>
        [OperationContract]
        bool UpdateEmployeeBoxProfileCommonData(UpdateAtcEmployeeBoxProfileCommonData[] data, int atcEmployeeId);

        /// <summary>
        /// Same array argument as UpdateEmployeeBoxProfileCommonData, with no requesting employee
        /// id.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateEmployeeBoxProfileCommonData(UpdateAtcEmployeeBoxProfileCommonData[] data);


        /// <summary>
        /// This method returns the current list of parent locations on the Atc system.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        AtcParentLocation[] GetParentLocations();

        /// <summary>
        /// Updates the parent location specified by the locallyUniqueId value in the location object, with any updated fields.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateParentLocation(AtcParentLocation location, int atcEmployeeId);

        /// <summary>
        /// Operates like UpdateParentLocation, except the employee number is used as the identifier for the
        /// employee making the request.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateParentLocationByEmployeeNumber(AtcParentLocation location, string employeeNumber);

        /// <summary>
        /// Same as UpdateParentLocation with no requesting employee. The location object is the
        /// only argument.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateParentLocation(AtcParentLocation location);

        /// <summary>
        /// Adds the list of new parent locations specified.
        /// </summary>
        /// <param name="locations"></param>
        /// <returns></returns>
        [OperationContract]
        AtcParentLocation[] AddParentLocations(AtcParentLocation[] locations, int atcEmployeeId);

        /// <summary>
        /// Operates like AddParentLocations, except the employee number is used as the identifier for the
        /// employee making the request.
        /// </summary>
        /// <param name="locations"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        AtcParentLocation[] AddParentLocationsByEmployeeNumber(AtcParentLocation[] locations, string employeeNumber);

        /// <summary>
        /// Like AddParentLocations with no requesting employee. The result is still an array of
        /// locations rather than a bool.
        /// </summary>
        [OperationContract]
        AtcParentLocation[] AnonymousAddParentLocations(AtcParentLocation[] locations);

        /// <summary>
        /// Get list of child locations.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        AtcChildLocation[] GetChildLocations();

        /// <summary>
        /// Updates the child location specified by the locallyUniqueId value in the location object, with any updated fields.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateChildLocation(AtcChildLocation location, int atcEmployeeId);

        /// <summary>
        /// Operates like UpdateParentLocation, except the employee number is used as the identifier for the
        /// employee making the request.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateChildLocationByEmployeeNumber(AtcChildLocation location, string employeeNumber);

        /// <summary>
        /// Same as UpdateChildLocation with no requesting employee. The location object is the only
        /// argument.
        /// </summary>
        [OperationContract]
        bool AnonymousUpdateChildLocation(AtcChildLocation location);

        /// <summary>
        /// Adds the list of new child locations specified.
        /// </summary>
        /// <param name="locations"></param>
        /// <returns></returns>
        [OperationContract]
        AtcChildLocation[] AddChildLocations(AtcChildLocation[] locations, int atcEmployeeId);

        /// <summary>
        /// Operates like AddChildLocation, except the employee number is used as the identifier
        /// for the employee making the request.
        /// </summary>
        /// <param name="locations"></param>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        [OperationContract]
        AtcChildLocation[] AddChildLocationsByEmployeeNumber(AtcChildLocation[] locations, string employeeNumber);

        /// <summary>
        /// Like AddChildLocations with no requesting employee. The result is still an array of
        /// locations rather than a bool.
        /// </summary>
        [OperationContract]
        AtcChildLocation[] AnonymousAddChildLocations(AtcChildLocation[] locations);

        /// <summary>
        /// The purpose of this call is to get the list of actions defined in the system and the associated enum values.
        /// </summary>
        /// <returns>A populated enum data structure containing which log actions there are and thier associated values.</returns>
        [OperationContract]
        AtcEnum[] GetLogActionsEnum();

        /// <summary>
        /// The purpose of this call is to get the list of tool statuses defined in the system and the associated enum values.
        /// </summary>
        /// <returns>A populated enum data structure containing which log actions there are and thier associated values.</returns>
        [OperationContract]
        AtcEnum[] GetLogToolStatusEnum();

        /// <summary>
        /// The purpose of this call is to get the full list of tool status values defined in the system.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        AtcStatus[] GetCustomToolStatuses();

        /// <summary>
        /// Gets the indicated subset of log events from the log event table based on the index within the entire dataset.
        /// </summary>
        /// <param name="fromIndex">0 based index of the first element to return.</param>
        /// <param name="toIndex">0 based index of the last element to return.</param>
        /// <returns>Array of AtcLogEvents.</returns>
        [OperationContract]
        AtcLogEvent[] GetLogEvents(int fromIndex, int toIndex);

        /// <summary>
        /// Returns a list of atc log items filtered by the actions in the filter between the indexes provided.
        /// </summary>
        /// <param name="fromIndex">Index to start filtered list.</param>
        /// <param name="toIndex">Index to end filtered list.</param>
        /// <param name="filter">List of actions we want to filter for.</param>
        /// <returns></returns>
        [OperationContract]
        AtcLogEvent[] GetFilteredLogEvents(int fromIndex, int toIndex, int[] filter);


        /// <summary>
        /// The purpose of this call is to determine how many records are in the log table.
        /// </summary>
        /// <returns>the count of records in the log table.</returns>
        [OperationContract]
        int GetMaxLogEventId();

        /// <summary>
        /// Gets the indicated subset of log events from the log event table based on the date range passed in.
        /// The from date is inclusive and the to date is not. This applies first to a
        /// date conversion of server timestamp from the records into only the date
        /// component. [ i.e. "8/30/2013 7:43:23 PM" becomes "8/30/2013 12:00:00 AM" ] 
        /// and then each date has one day added. This maintains that the records that
        /// are returned are inclusive for the date ranges passed in.
        /// If they are equal this code is not prepared to return correct data.
        /// </summary>
        /// <param name="fromDate">The date at index 0 based index of the first element to return.</param>
        /// <param name="toDate"></param>
        /// <returns>Array of AtcLogEvents.</returns>
        [OperationContract]
        AtcLogEvent[] GetLogEventsByDate(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// Returns a list of atc log items filtered by the actions in the filter 
        /// between the date indexes provided. The from date is inclusive and the
        /// to date is not. This applies first to a date conversion of server
        /// timestamp from the records into only the date component.
        /// [ i.e. "8/30/2013 7:43:23 PM" becomes "8/30/2013 12:00:00 AM" ] and
        /// then each date has one day added. This maintains that the records 
        /// that are returned are inclusive for the date ranges passed in.
        /// If they are equal this code is not prepared to return correct data.
        /// </summary>
        /// <param name="fromDate">Index to start filtered list.</param>
        /// <param name="toDate">Index to end filtered list.</param>
        /// <param name="filter">List of actions we want to filter for.</param>
        /// <returns></returns>
        [OperationContract]
        AtcLogEvent[] GetFilteredLogEventsByDate(DateTime fromDate, DateTime toDate, int[] filter);

        /// <summary>
        /// This is the second newest operator to 
        /// GetLogEventsByDate.  It does not add any
        /// teletype business to the code.
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        [OperationContract]
        AtcLogEvent[] GetLogEventsByUtcDates(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// This is the second newest operator to 
        /// GetFilteredLogEventsByDate.
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract]
        AtcLogEvent[] GetFilteredLogEventsByUtcDates(DateTime fromDate, DateTime toDate,
            int[] filter);

    }
}

using System.ServiceModel;

namespace AtcDataContracts
{
    /// <summary>
    /// This is a service that requests service to an admin software.
    /// We cannot use asynchronous behavior because we need to know
    /// the end result of the operation to the calling service and
    /// to send back the results.
    /// </summary>
    [ServiceContract]
    public interface IAdminCommunicationService
    {
        /// <summary>
        /// GeneralActionHandler.DoActionCheckEmployeeAccessPassword
        /// - queries the user for their password who's id was listed.
        /// 
        /// GeneralActionHandler.DoActionForceUpdateSoftware
        /// - pops hard a dialog to notify what is happening and what version.
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="currentEmployeeId"></param>
        /// <param name="photoChanged"></param>
        [OperationContract]
        void SynchronousUpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged);

        /// <summary>
        /// Calls HandleSetAtcEditableMaintenanceDates in the Admin Soft.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        [OperationContract]
        bool SetAtcEditableMaintenanceDates(bool value, int employeeId);

        /// <summary>
        /// This and RequestUpdateToolAlias return the updated object rather than a success flag.
        /// The id of the acting employee travels beside the object, not inside it.
        /// </summary>
        [OperationContract]
        WcfTool UpdateTool(WcfTool wcfTool, int currentEmployeeId);
        [OperationContract]
        WcfToolAlias RequestUpdateToolAlias(WcfToolAlias newAlias, int currentEmployeeId);

        [OperationContract]
        int CheckOutEmployeeId();

        /// <summary>
        /// Takes the same three arguments as SynchronousUpdateEmployee, but unlike it returns an
        /// int to the caller.
        /// </summary>
        [OperationContract]
        int UpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged);

        [OperationContract]
        int CheckOutParentId();

        [OperationContract]
        int CheckOutChildId();


        /// <summary>
        /// No operation here is marked one-way, so this and UpdateParentLocation both wait for the
        /// admin side's reply and surface a failure as a fault, though neither returns a value.
        /// </summary>
        [OperationContract]
        void SynchronousUpdateParentLocation(WcfLocation location);

        [OperationContract]
        void SynchronousUpdateChildLocation(WcfLocation location);

        [OperationContract]
        void UpdateParentLocation(WcfLocation location);

        [OperationContract]
        void UpdateChildLocation(WcfLocation location);

        /// <summary>
        ///    Returns a list of all the serial numbers that are currently connected.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string[] GetOnlineDevices();
    }
}

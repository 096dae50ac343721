/*
 * Holds one status entry of an inventory item: the status type, the responsible employee and the
 * effective date, all fixed when it is created. InventoryDisplay uses AreFieldsEqual to match
 * entries when it merges updates into an edit copy, and ToWcf to send them.
 */
using System;
using System.Text;
using AtcDataContracts;

#pragma warning disable 1591

namespace DranoRio.DisplayClasses
{
    public class InventoryStatusDisplay
    {
        #region Properties

        readonly StatusTypeDisplay mStatus;
        public StatusTypeDisplay Status { get { return mStatus; } }

        readonly IEmployeeId mResponsibleEmployee;
        public IEmployeeId ResponsibleEmployee { get { return mResponsibleEmployee; } }

        DateTime? mDateEffective;
        public DateTime? DateEffective { get { return mDateEffective; } }

        #endregion

        #region Methods

        #region Constructors

        public InventoryStatusDisplay(StatusTypeDisplay status, IEmployeeId respEmp, DateTime? timeSet)
        {
            mStatus = status;
            mResponsibleEmployee = respEmp;
            mDateEffective = timeSet;
        }
        #endregion

        public WcfToolStatus ToWcf()
        {
            // A null date is replaced with the current UTC time at the moment of conversion, and a
            // missing employee gives a null id. Status must be set.
            return new WcfToolStatus(Status.Id, ResponsibleEmployee?.Id,
                DateEffective != null ? DateEffective.Value : DateTime.UtcNow);
        }

        public InventoryStatusDisplay Copy()
        {
            return new InventoryStatusDisplay(Status, ResponsibleEmployee, DateEffective);
        }

        /// <summary>
        /// Compares all three fields with ==. The argument must not be null.
        /// </summary>
        public bool AreFieldsEqual(InventoryStatusDisplay status)
        {
            return status.Status == Status && status.ResponsibleEmployee == ResponsibleEmployee &&
                   status.DateEffective == DateEffective;
        }

        /// <summary>
        /// Builds newline-separated lines for logging and writes "null" when no employee is set.
        /// </summary>
        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.Append($" StatusId = {Status.Id}\n");
            sb.Append($" DisplayName = {Status.NameCommon.ToString()}\n");
            sb.Append($"  EmployeeName = {(ResponsibleEmployee == null ? "null" : ResponsibleEmployee.Name)}\n");
            sb.Append($"  EmployeeId = {(ResponsibleEmployee == null ? "null" : ResponsibleEmployee.Id.ToString())}\n");
            sb.Append($"  TimeSet = {DateEffective}\n");
            return sb.ToString();
        }


        #endregion
    }
}

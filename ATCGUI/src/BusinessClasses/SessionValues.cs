/*
 * Bundles a session's employee, locations and work order, and derives nullable ids from them.
 */
using System.Data.Entity;

namespace ATCGUI.BusinessClasses
{
    public class SessionValues
    {
        public int? EmployeeId;
        public int? ParentLocationId;
        public int? ChildLocationId;
        public string WorkOrder;
        public Employee Employee;
        public ParentLocation ParentLocation;
        public ChildLocation ChildLocation;

        public SessionValues(Employee employee, ParentLocation parent, ChildLocation child, string workorder)
        {
            Employee = employee;
            ParentLocation = parent;
            ChildLocation = child;
            WorkOrder = workorder;

            // Employee must not be null. An EmployeeId of -1 becomes null. Example: an id of -1
            // with a null child location gives null EmployeeId and null ChildLocationId.
            EmployeeId = Employee.EmployeeId == -1 ? ((int?) null) : Employee.EmployeeId;
            ParentLocationId = ParentLocation == null ? ((int?) null) : ParentLocation.ParentId;
            ChildLocationId = ChildLocation == null ? ((int?)null) : ChildLocation.ChildId;
        }
    }
}

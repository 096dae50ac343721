/*
 * Defines the WCF data-contract types the service exchanges for boxes, box status, tools and their
 * user-defined fields, issued tools, tool aliases, employees, locations, log events, enumerated
 * values and localized statuses. Every type except AtcToolAlias implements IExtensibleDataObject,
 * so members the serializer does not recognise are parked in ExtensionData and written back on the
 * next serialization instead of being lost. Most types are plain property bags. AtcBox,
 * AtcIssuedTool and AtcEmployee add positional constructors. The two location types convert
 * themselves into the WcfLocation contract, and a parent converts its active children along the
 * way.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

using AtcDataContracts;

namespace AtcSystemService
{
    /// <summary>
    /// Box configuration record. DataContractSerializer creates instances without running the
    /// constructor below, so a deserialized box holds only the [DataMember] values that were sent,
    /// and any omitted member keeps its type default.
    /// </summary>
    [DataContract]
    public class AtcBox : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds incoming members that this contract does not declare, so a read-modify-write round
        /// trip keeps them. It is intentionally not a [DataMember]; the serializer handles it
        /// through the interface.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcBox Members

        [DataMember]
        public String SerialNumber
        {
            get;
            set;
        }

        [DataMember]
        public String BoxId
        {
            get;
            set;
        }

        [DataMember]
        public String BoxName
        {
            get;
            set;
        }

        [DataMember]
        public String AuditImages
        {
            get;
            set;
        }

        [DataMember]
        public Boolean DualAudit
        {
            get;
            set;
        }

        [DataMember]
        public Boolean NotYourToolPrompt
        {
            get;
            set;
        }

        [DataMember]
        public Double AutoLogoutTime
        {
            get;
            set;
        }

        [DataMember]
        public Boolean AutoLogoutEnabled
        {
            get;
            set;
        }

        [DataMember]
        public Boolean CompleteOpens
        {
            get;
            set;
        }

        [DataMember]
        public String Language
        {
            get;
            set;
        }

        [DataMember]
        public bool WorkOrderEntryEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Stays 0 when the constructor receives a null employeeId, because the assignment below is
        /// skipped.
        /// </summary>
        [DataMember]
        public Int32 EmployeeId
        {
            get;
            set;
        }

        /// <summary>
        /// Stays DateTime.MinValue when the constructor receives a null inspectionDate. Unlike
        /// AtcTool's due dates this member is not nullable, so a receiver can only recognise "no
        /// date" by comparing with MinValue.
        /// </summary>
        [DataMember]
        public DateTime InspectionDate
        {
            get;
            set;
        }

        [DataMember]
        public String Notes
        {
            get;
            set;
        }

        [DataMember]
        public bool SecondLookKitVerify
        {
            get;
            set;
        }

        [DataMember]
        public Int32 AudioAlertLevel
        {
            get;
            set;
        }

        [DataMember]
        public Int32 ImageQuality
        {
            get;
            set;
        }

        /// <summary>
        /// Copies each argument into its property; the notYourTool argument feeds
        /// NotYourToolPrompt. The nullable employeeId and inspectionDate are unwrapped only when
        /// they have a value, leaving 0 and MinValue otherwise.
        /// </summary>
        public AtcBox(String serialNumber, String boxId, String boxName, String auditImages, Boolean dualAudit, Boolean notYourTool,
                            Double autoLogoutTime, Boolean autoLogoutEnabled, Boolean completeOpens, String language, Boolean workOrderEntryEnabled,
                            Int32? employeeId, DateTime? inspectionDate, String notes, Boolean secondLookKitVerify, Int32 audioAlertLevel, Int32 imageQuality)

        {
            SerialNumber = serialNumber;
            BoxId = boxId;
            BoxName = boxName;
            AuditImages = auditImages;
            DualAudit = dualAudit;
            NotYourToolPrompt = notYourTool;
            AutoLogoutTime = autoLogoutTime;
            AutoLogoutEnabled = autoLogoutEnabled;
            CompleteOpens = completeOpens;
            Language = language;
            WorkOrderEntryEnabled = workOrderEntryEnabled;
            if (employeeId.HasValue)
            {
                EmployeeId = employeeId.Value;
            }
            if (inspectionDate.HasValue)
            {
                InspectionDate = inspectionDate.Value;
            }
            Notes = notes;
            SecondLookKitVerify = secondLookKitVerify;
            AudioAlertLevel = audioAlertLevel;
            ImageQuality = imageQuality;
        }

        #endregion
    }

    /// <summary>
    /// Reduced box record carrying the same identity fields as AtcBox plus one Boolean Status.
    /// </summary>
    [DataContract]
    public class AtcBoxStatus : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcBoxStatus Members

        [DataMember]
        public String SerialNumber
        {
            get;
            set;
        }

        [DataMember]
        public String BoxId
        {
            get;
            set;
        }

        [DataMember]
        public String BoxName
        {
            get;
            set;
        }

        [DataMember]
        public Boolean Status
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// Tool record as sent to clients. Nullable members, arrays and IssuedToolData stay null when
    /// not set or not received, so consumers must handle null for each of them.
    /// </summary>
    [DataContract]
    public class AtcTool : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcTool Members

        [DataMember]
        public Int32 ToolId
        {
            get;
            set;
        }

        [DataMember]
        public String SerialNumber
        {
            get;
            set;
        }

        [DataMember]
        public String ToolName
        {
            get;
            set;
        }

        [DataMember]
        public String PartNumber
        {
            get;
            set;
        }

        [DataMember]
        public Int32 Drawer
        {
            get;
            set;
        }

        /// <summary>
        /// Several status indexes can apply to one tool at once. Null and an empty array are
        /// distinct values on the wire.
        /// </summary>
        [DataMember]
        public Int32[] StatusIds
        {
            get;
            set;
        }

        [DataMember]
        public Boolean VerificationRequired
        {
            get;
            set;
        }

        /// <summary>
        /// Null means the tool has no calibration date, as opposed to a MinValue placeholder.
        /// </summary>
        [DataMember]
        public DateTime? CalibrationDueDate
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? InspectionDueDate
        {
            get;
            set;
        }

        [DataMember]
        public Boolean ToolHasAlias
        {
            get;
            set;
        }

        /// <summary>
        /// Free-form label/value pairs attached to the tool; see AtcUserDefinedField.
        /// </summary>
        [DataMember]
        public AtcUserDefinedField[] UserDefinedFields
        {
            get;
            set;
        }

        /// <summary>
        /// Issue details for the tool, including who holds it and its location ids.
        /// </summary>
        [DataMember]
        public AtcIssuedTool IssuedToolData
        {
            get;
            set;
        }

        [DataMember]
        public bool Deactivated
        {
            get;
            set;
        }

        [DataMember]
        public String Tag
        {
            get;
            set;
        }

        #endregion
    }

    [DataContract]
    public class AtcUserDefinedField : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcUserDefinedField Members

        [DataMember]
        public String UserDefinedLabel
        {
            get;
            set;
        }

        [DataMember]
        public String UserDefinedValue
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// Records one issue of a tool to an employee, optionally at a parent and/or child location and
    /// against a work order.
    /// </summary>
    [DataContract]
    public class AtcIssuedTool : IExtensibleDataObject
    {

        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcIssuedTool Members

        [DataMember]
        public Int32 ToolId
        {
            get;
            set;
        }

        [DataMember]
        public String SerialNumber
        {
            get;
            set;
        }

        [DataMember]
        public DateTime DateIssued
        {
            get;
            set;
        }

        [DataMember]
        public Int32 EmployeeId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable location ids: either or both may be absent for an issue with no recorded
        /// location.
        /// </summary>
        [DataMember]
        public Int32? ParentId
        {
            get;
            set;
        }

        [DataMember]
        public Int32? ChildId
        {
            get;
            set;
        }

        [DataMember]
        public String WorkOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Straight copy of each argument; the nullable ids are stored as given, including null.
        /// </summary>
        public AtcIssuedTool(Int32 toolId, String serialNumber, DateTime dateIssued, Int32 employeeId, Int32? parentId, Int32? childId, String workOrder)
        {
            ToolId = toolId;
            SerialNumber = serialNumber;
            DateIssued = dateIssued;
            EmployeeId = employeeId;
            ParentId = parentId;
            ChildId = childId;
            WorkOrder = workOrder;
        }

        #endregion
    }

    /// <summary>
    /// Alias entry mapping a tool name and part number to other part numbers. It does not implement
    /// IExtensibleDataObject, so unknown members in incoming data are discarded when it is
    /// deserialized.
    /// </summary>
    [DataContract]
    public class AtcToolAlias
    {
        [DataMember]
        public String ToolName
        {
            get;
            set;
        }

        [DataMember]
        public String PartNumber
        {
            get;
            set;
        }

        [DataMember]
        public Boolean VerificationRequired
        {
            get;
            set;
        }

        [DataMember]
        public String[] AssociatedPartNumbers
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Employee account and identity record, including login credentials, badge number and an
    /// optional admin profile.
    /// </summary>
    [DataContract]
    public class AtcEmployee : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region AtcEmployee Members

        [DataMember]
        public Int32 EmployeeId
        {
            get;
            set;
        }

        [DataMember]
        public String EmployeeNumber
        {
            get;
            set;
        }

        [DataMember]
        public String UserName
        {
            get;
            set;
        }

        [DataMember]
        public String Password
        {
            get;
            set;
        }

        [DataMember]
        public bool ForcePasswordChange
        {
            get;
            set;
        }

        [DataMember]
        public String BadgeNumber
        {
            get;
            set;
        }

        [DataMember]
        public String Title
        {
            get;
            set;
        }

        [DataMember]
        public String FirstName
        {
            get;
            set;
        }

        [DataMember]
        public String MiddleInitial
        {
            get;
            set;
        }

        [DataMember]
        public String LastName
        {
            get;
            set;
        }

        [DataMember]
        public bool Deactivated
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the employee has no admin profile assigned.
        /// </summary>
        [DataMember]
        public Int32? AdminProfile
        {
            get;
            set;
        }

        [DataMember]
        public String Email
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Copies each argument into its property; middleIntial feeds MiddleInitial. The nullable
        /// adminProfile is stored as is, unlike AtcBox, which unwraps its nullable arguments.
        /// </summary>
        public AtcEmployee(Int32 employeeId, String employeeNumber, String userName, String password, Boolean forcePasswordChange,
                            String badgeNumber, String title, String firstName, String middleIntial, String lastName,
                            bool deactivated, Int32? adminProfile, String email)
        {
            EmployeeId = employeeId;
            EmployeeNumber = employeeNumber;
            UserName = userName;
            Password = password;
            ForcePasswordChange = forcePasswordChange;
            BadgeNumber = badgeNumber;
            Title = title;
            FirstName = firstName;
            MiddleInitial = middleIntial;
            LastName = lastName;
            Deactivated = deactivated;
            AdminProfile = adminProfile;
            Email = email;
        }
    }

    /// <summary>
    /// Top-level location with its child locations. Its ExtensionData comes after the members but
    /// plays the same round-trip role as in the other types.
    /// </summary>
    [DataContract]
    public class AtcParentLocation : IExtensibleDataObject
    {
        [DataMember]
        public Int32 ParentId
        {
            get;
            set;
        }

        [DataMember]
        public String Location
        {
            get;
            set;
        }

        [DataMember]
        public bool Deactivated
        {
            get;
            set;
        }

        [DataMember]
        public bool WorkOrderEntryEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// May be null; ToWcf treats null the same as an empty array.
        /// </summary>
        [DataMember]
        public AtcChildLocation[] Children
        {
            get;
            set;
        }

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        /// <summary>
        /// Uses -1 as the responsible employee id when the caller has none to supply. The same -1
        /// is passed to every converted child.
        /// </summary>
        public WcfLocation ToWcf()
        {
            Int32 responsibleEmployeeId = -1;
            return ToWcf(responsibleEmployeeId);
        }

        /// <summary>
        /// Builds the WcfLocation tree. For example, a parent with three children, one of them
        /// deactivated, yields a WcfLocation with two child WcfLocations, each carrying the same
        /// responsibleEmployeeId. The parent itself is converted whether or not it is deactivated.
        /// </summary>
        public WcfLocation ToWcf(Int32 responsibleEmployeeId)
        {
            List<WcfLocation> wcfChildLocations = new List<WcfLocation>();
            if (Children != null)
            {
                foreach (AtcChildLocation c in Children)
                {
                    // Deactivated children are filtered out here, so they never reach the WCF side
                    // through this conversion.
                    if (!c.Deactivated)
                    {
                        wcfChildLocations.Add(c.ToWcf(responsibleEmployeeId));
                    }
                }
            }
            // Passes 0 in the second position, where AtcChildLocation passes 1. The two array
            // arguments are empty arrays rather than null, and the last argument is always null.
            return new WcfLocation(ParentId, 0, Location, Deactivated, WorkOrderEntryEnabled, wcfChildLocations.ToArray(),
                                     new String[0], new Int32[0], responsibleEmployeeId, null);
        }
    }

    /// <summary>
    /// Leaf location under a parent; converting it yields a WcfLocation with no children.
    /// </summary>
    [DataContract]
    public class AtcChildLocation : IExtensibleDataObject
    {
        [DataMember]
        public Int32 ChildId
        {
            get;
            set;
        }

        [DataMember]
        public String Location
        {
            get;
            set;
        }

        [DataMember]
        public bool Deactivated
        {
            get;
            set;
        }

        [DataMember]
        public bool WorkOrderEntryEnabled
        {
            get;
            set;
        }

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        public WcfLocation ToWcf()
        {
            Int32 responsibleEmployeeId = -1;
            return ToWcf(responsibleEmployeeId);
        }

        /// <summary>
        /// Called by AtcParentLocation.ToWcf for each active child, with the parent's
        /// responsibleEmployeeId.
        /// </summary>
        public WcfLocation ToWcf(Int32 responsibleEmployeeId)
        {
            return new WcfLocation(ChildId, 1, Location, Deactivated, WorkOrderEntryEnabled, new WcfLocation[0], new String[0], new Int32[0], responsibleEmployeeId, null);
        }
    }

    /// <summary>
    /// One audit-log entry. Only EventTime and ActionId are non-nullable; the nullable ids are left
    /// null when they do not apply to the logged action.
    /// </summary>
    [DataContract]
    public class AtcLogEvent : IExtensibleDataObject
    {
        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion

        #region LogEvent Members

        [DataMember]
        public Int32 EventId
        {
            get;
            set;
        }

        [DataMember]
        public DateTime EventTime
        {
            get;
            set;
        }

        [DataMember]
        public Int32 ActionId
        {
            get;
            set;
        }

        [DataMember]
        public Int32? ToolId
        {
            get;
            set;
        }

        [DataMember]
        public String SerialNumber
        {
            get;
            set;
        }

        [DataMember]
        public Int32? EmployeeId
        {
            get;
            set;
        }

        [DataMember]
        public Int32? ParentId
        {
            get;
            set;
        }

        [DataMember]
        public Int32? ChildId
        {
            get;
            set;
        }

        [DataMember]
        public Int32? Drawer
        {
            get;
            set;
        }

        [DataMember]
        public Int32? AffectedEmployeeId
        {
            get;
            set;
        }

        [DataMember]
        public String WorkOrder
        {
            get;
            set;
        }

        [DataMember]
        public String Data
        {
            get;
            set;
        }

        #endregion

    }

    /// <summary>
    /// Generic index/text pair for an enumerated value.
    /// </summary>
    [DataContract]
    public class AtcEnum : IExtensibleDataObject
    {
        #region AtcEnum Members

        [DataMember]
        public Int32 Index
        {
            get;
            set;
        }

        [DataMember]
        public String Value
        {
            get;
            set;
        }

        #endregion

        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// Status with one display name per language, nine in all, keyed by Index.
    /// </summary>
    [DataContract]
    public class AtcStatus : IExtensibleDataObject
    {
        #region AtcStatus Members

        [DataMember]
        public Int32 Index
        {
            get;
            set;
        }

        [DataMember]
        public String EnglishName
        {
            get;
            set;
        }

        [DataMember]
        public String GermanName
        {
            get;
            set;
        }

        [DataMember]
        public String SpanishName
        {
            get;
            set;
        }

        [DataMember]
        public String FrenchName
        {
            get;
            set;
        }

        [DataMember]
        public String ItalianName
        {
            get;
            set;
        }

        [DataMember]
        public String PortugueseName
        {
            get;
            set;
        }

        [DataMember]
        public String JapaneseName
        {
            get;
            set;
        }

        [DataMember]
        public String ChineseName
        {
            get;
            set;
        }

        [DataMember]
        public String KoreanName
        {
            get;
            set;
        }

        #endregion

        #region IExtensibleDataObject Members

        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        #endregion
    }
}

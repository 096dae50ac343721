/*
 * Holds a profile's id, type, name and ordered permission list for the GUI, plus flags and access
 * maps used by the profile management page. It is built from a WcfProfileData or from raw values,
 * and ToWcf turns it back into one. Editing goes through EditValues, a second ProfileDisplay held
 * as the base class's EditCopy; MakeEditCopy builds such a copy with fresh PermissionDisplay
 * objects. Update merges incoming changes into both this object and that copy. The typed
 * permission methods reject a task enum that does not match the profile type before searching by
 * task number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Common;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    //This class contains all of the properties that are essential to the operation
    //and display of a user profile in the GUI.

    public class ProfileDisplay : EditableCopy
    {
        private int mId;
        private readonly ProfileTypes mType;
        private string mName;
        /// <summary>
        /// Fixed at construction from the type and name, so renaming the profile later does not
        /// recompute it.
        /// </summary>
        private readonly bool mIsSystemDefault;
        /// <summary>
        /// Order matters here, because CanBeSetByProfile and MergePermissions pair entries by index
        /// rather than by task number.
        /// </summary>
        private List<PermissionDisplay> mPermissions;
        
        #region Specific to the Profile Management Page

        private bool mCanSetForSelectedDevice;
        private bool mCanSetForSelectedGroup;
        /// <summary>
        /// Starts true, unlike the other two page flags, which start false.
        /// </summary>
        private bool mCanAssignProfileToUser = true;
        
        private Dictionary<string, bool> mDeviceProfileAccess;

        private Dictionary<int, bool> mGroupProfileAccess;

        #endregion


        public int Id
        {
            get { return mId; }
        }

        public ProfileTypes Type
        {
            get { return mType; }
        }

        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public bool IsSystemDefault
        {
            get { return mIsSystemDefault; }
        }

        public List<PermissionDisplay> Permissions
        {
            get
            {
                return mPermissions;
            }
            set
            {
                // Compares references, so assigning an equal but distinct list still notifies,
                // while changing the list in place raises nothing.
                if (!ReferenceEquals(mPermissions, value))
                {
                    mPermissions = value;
                    OnPropertyChanged("Permissions");
                }
            }
        }

        public ProfileDisplay EditValues
        {
            get
            {
                // The first read calls GetEditCopy, so callers need not create the copy
                // beforehand.
                if (EditCopy == null)
                    GetEditCopy();

                return (ProfileDisplay)EditCopy;
            }
        }

        #region Specific to the Profile Management Page

        public bool CanSetForSelectedDevice
        {
            get {
                return mCanSetForSelectedDevice;
            }
            set
            {
                if (mCanSetForSelectedDevice != value)
                {
                    mCanSetForSelectedDevice = value;
                    OnPropertyChanged("CanSetForSelectedDevice", true);
                }
            }
        }


        public bool CanSetForSelectedGroup
        {
            get
            {
                return mCanSetForSelectedGroup;
            }
            set
            {
                if (mCanSetForSelectedGroup != value)
                {
                    mCanSetForSelectedGroup = value;
                    OnPropertyChanged("CanSetForSelectedGroup", true);
                }
            }
        }


        public bool CanAssignProfileToUser
        {
            get
            {
                return mCanAssignProfileToUser;
            }
            set
            {
                if (mCanAssignProfileToUser != value)
                {
                    mCanAssignProfileToUser = value;
                    OnPropertyChanged("CanAssignProfileToUser", true);
                }
            }
        }


        public Dictionary<string, bool> DeviceProfileAccess
        {
            get
            {
                return mDeviceProfileAccess;
            }
            // Unlike the other setters, this one and GroupProfileAccess notify on every
            // assignment, even when the same dictionary is assigned again.
            set
            {
                mDeviceProfileAccess = value;
                OnPropertyChanged("DeviceProfileAccess", true);
            }
        }

        public Dictionary<int, bool> GroupProfileAccess
        {
            get
            {
                return mGroupProfileAccess;
            }
            set
            {
                mGroupProfileAccess = value;
                OnPropertyChanged("GroupProfileAccess", true);
            }
        }

        #endregion

        /// <summary>
        /// Casts the contract's integer type to ProfileTypes and converts each WcfPermission,
        /// keeping the service's order.
        /// </summary>
        public ProfileDisplay(WcfProfileData data)
            : this(data.Id, (AlriTra.Common.ProfileTypes)data.Type, data.Name,
                   data.Permissions.Select(p => new PermissionDisplay(p)).ToList())
        {

        }



        public ProfileDisplay(int id, ProfileTypes type, string name, List<PermissionDisplay> permissions)
        {
            mId = id;
            mName = name;
            mType = type;
            mPermissions = permissions;
            // Must come after mType and mName are assigned, because AmISystemDefault reads both.
            mIsSystemDefault = AmISystemDefault();
        }

        //These names are hard-coded and can't be altered from ATC
        private bool AmISystemDefault()
        {
            // Admin and Device profiles each check their own protected-name list; a profile of any
            // other type is never a system default.
            if(mType == ProfileTypes.Admin)
                return ProfileConsts.AdminProtectedNames.Any(n => n == mName);
            return mType == ProfileTypes.Device && ProfileConsts.DeviceProtectedNames.Any(n => n == mName);
        }

        //This method asks if the current profile can be set by the argument profile.
        //i.e. it lies within the intersection of the permissions between the current 
        //user and this profile
        public bool CanBeSetByProfile(ProfileDisplay profile)
        {
            // A null profile, or one with no permissions, can set nothing, so the answer is false.
            if (profile == null || profile.mPermissions == null || profile.mPermissions.Count == 0)
                return false;

            try
            {
                var len = mPermissions.Count;
                // Walks this profile's permissions by position: each task granted here must also
                // be granted at the same index in the argument. For example, this [true,false]
                // against the argument [true,true] gives true, while this [true,true] against
                // [true,false] gives false. A shorter argument list throws out of range, which is
                // logged and yields false.
                for (int i = 0; i < len; i++)
                {
                    if (mPermissions[i].Permission && !profile.mPermissions[i].Permission)
                        return false;
                }
                return true;
            }
            catch (Exception exc)
            {
                Log.Write(Log.Type.Error, exc);
            }
            return false;
        }

        public bool GetPermission(BoxProfileTasks task)
        {
            // The enum must match the profile type because both enums become plain task numbers
            // searched in the same list.
            if (Type != ProfileTypes.Device)
                throw new TypeAccessException("Attempt to get device permission from non-device profile");
            return GetPermission((int)task);
        }

        
        public bool GetPermission(AdminProfileTasks task)
        {
            if (Type != ProfileTypes.Admin)
                throw new TypeAccessException("Attempt to get admin permission from non-admin profile");
            return GetPermission((int)task);
        }
        
        private bool GetPermission(int task)
        {
            // A task absent from the list counts as not granted.
            var perm = mPermissions.FirstOrDefault(p => p.Task == task);
            return perm != null && perm.Permission;
        }

        public void MergePermissions(List<PermissionDisplay> permissions)
        {
            var len = mPermissions.Count;
            // ORs the permissions in by position, so grants are only added and never removed; for
            // example, [true,false] merged with [false,true] becomes [true,true]. The argument
            // must be at least as long as this list.
            for (var i = 0; i < len; i++)
               mPermissions[i].Permission |= permissions[i].Permission;
        }

        public void PermissionSet(BoxProfileTasks task)
        {
            if (Type != ProfileTypes.Device)
                throw new TypeAccessException("Attempt to set device permission for non-device profile");
            PermissionSet((int)task);
        }

        public void PermissionSet(AdminProfileTasks task)
        {
            if (Type != ProfileTypes.Admin)
                throw new TypeAccessException("Attempt to set admin permission for non-admin profile");
            PermissionSet((int) task);
        }

        private void PermissionSet(int task)
        {
            // A missing task is appended as granted; an existing one is switched on through its
            // setter, which raises its own PropertyChanged.
            var perm = mPermissions.FirstOrDefault(p => p.Task == task);
            if (perm == null)
                mPermissions.Add(new PermissionDisplay(task, true));
            else perm.Permission = true;
        }

        protected override object MakeEditCopy()
        {
            // New PermissionDisplay instances keep edits made to the copy from touching this
            // profile's permissions.
            return new ProfileDisplay(mId, Type, mName, 
                                            mPermissions.Select(p => new PermissionDisplay(p.Task, p.Permission)).ToList());
        }

        protected override void ShallowCopyFrom(object copy)
        {
            var profile = (ProfileDisplay)copy;
            mId = profile.mId;
            mName = profile.mName;
            // Only the list container is new; it holds the same PermissionDisplay objects as the
            // source. Type and the system-default flag are not copied.
            mPermissions = new List<PermissionDisplay>(profile.mPermissions);
        }

        public void Update(ProfileDisplay update)
        {
            // Must run before ShallowCopyFrom, because it compares the edit copy against this
            // object's current name and permissions, which ShallowCopyFrom then replaces.
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }

        private void PostUpdatesToEditCopy(ProfileDisplay update)
        {
            var copy = (ProfileDisplay) EditCopy;
            if (copy == null) return;
            
            copy.mId = update.mId;
            // The new name is carried over only if the copy's name still equals the current one,
            // so a pending rename is kept.
            if (copy.mName == mName) copy.mName = update.mName;

            if (update.mPermissions != null)
            {
                foreach (var permission in update.mPermissions)
                {
                    var oldPermission = mPermissions.FirstOrDefault(p => p.Task == permission.Task);
                    var newPermission = copy.mPermissions.FirstOrDefault(p => p.Task == permission.Task);
                    // A new value is applied only where the copy still matches the current value,
                    // so pending user edits win; tasks missing from either list are skipped.
                    if (oldPermission != null && newPermission != null && oldPermission.Permission == newPermission.Permission)
                        newPermission.Permission = permission.Permission;
                }
            }
            copy.Refresh();
        }

        public WcfProfileData ToWcf()
        {
            // Reverses the WcfProfileData constructor: the type goes back to an int and the
            // permissions become an array in list order.
            return new WcfProfileData()
            {
                Id = mId, Name = mName, Type = (int)mType,
                Permissions = mPermissions.Select( p => 
                    new WcfPermission { Task = p.Task, Permission = p.Permission }).ToArray()
            };
        }

        public List<PermissionDisplay> PermissionsDeepClone()
        {
            // Unlike ShallowCopyFrom, each permission here is copied into a new object.
            var cloneList = new List<PermissionDisplay>(Permissions.Count);
            Permissions.ForEach(p => cloneList.Add(new PermissionDisplay(p)));
            return cloneList;
        }

        public void ClearEdits()
        {
            // Calls GetEditCopy even when a copy already exists, then notifies so that bindings to
            // EditValues read it again.
            GetEditCopy();
            OnPropertyChanged("EditValues");
        }
    }
}

namespace AtcAdminDatabase
{
    /// <summary>
    /// WcfLocation.Type: a work location (ParentLocations) or a sub-location (ChildLocations).
    /// </summary>
    public enum LocType
    {
        parent = 0,
        child = 1,
    }
}

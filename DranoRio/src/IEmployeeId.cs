namespace DranoRio
{
    /// <summary>
    /// An employee known by id and display name: a full EmployeeDisplay on the admin, a
    /// BoxEmployeeId on a device.
    /// </summary>
    public interface IEmployeeId
    {
        int Id { get; }
        string Name { get; }
        IEmployeeId Copy();
    }
}

namespace CommonMsg
{
    /// <summary>Whether a request adds or updates</summary>
    public enum OperationType
    {
        /// <summary>Add</summary>
        NEW,
        /// <summary>Update</summary>
        UPDATE
    }
}

namespace CvEntitiesMsg
{
    /// <summary>A client</summary>
    public class ClientEntity
    {
        /// <summary>Client id</summary>
        public int clientId { get; set; }
        /// <summary>Client name</summary>
        public string clientName { get; set; }
    }

    /// <summary>A subclient</summary>
    public class SubClientEntity
    {
        /// <summary>Subclient id</summary>
        public int subclientId { get; set; }
    }

    /// <summary>A user</summary>
    public class UserEntity
    {
        /// <summary>User id</summary>
        public int userId { get; set; }
        /// <summary>User name</summary>
        public string userName { get; set; }
    }

    /// <summary>Who sends a request, and in which locale</summary>
    public class ProcessingInstructionInfo
    {
        /// <summary>The user who sends the request</summary>
        public UserEntity user { get; set; }
        /// <summary>Locale id</summary>
        public int localeId { get; set; }
    }
}

using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// Names one transferred data item: its id on the source server and that server. Two ids
    /// are equal when both parts match, in any case.
    /// </summary>
    [Serializable]
    public class DataId
    {
        public DataId(string id, string sourceServer)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            if (sourceServer == null)
                throw new ArgumentNullException("sourceServer");

            Id = id;
            SourceServer = sourceServer;
        }

        public string Id { get; private set; }

        public string SourceServer { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as DataId;
            return other != null
                && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SourceServer, other.SourceServer, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Id) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(SourceServer);
        }

        public override string ToString()
        {
            return string.Format("Data ID: {0}; Source server: {1}", Id, SourceServer);
        }
    }
}

/*
 * Splits a comma-separated key=value connection string into settable properties, once, in the
 * constructor. ConnectionString keeps the text as given and does not follow later property
 * changes.
 */
using Common.TypeHelper;
using GalaSoft.MvvmLight;

namespace Common.Model
{
    public class Connection
    {
        string _connectionString;
        string _address;
        string _database;
        int _port;
        string _user;
        string _passwrod;
        int _expires;
        int _timeout;
        public Connection(string connectionString)
        {
            this.Resolve(connectionString);
        }
        public string ConnectionString { get => _connectionString; }
        public string Address { get => _address; set => _address = value; }
        public string Database { get => _database; set => _database = value; }
        public int Port { get => _port; set => _port = value; }
        public string User { get => _user; set => _user = value; }
        public string Password { get => _passwrod; set => _passwrod = value; }
        public int Expires { get => _expires; set => _expires = value; }
        public int Timeout { get => _timeout; set => _timeout = value; }
        private void Resolve(string connectionString)
        {
            this._connectionString = connectionString;
            // Keys are matched case-sensitively, so all seven names must appear exactly as
            // written. If any is missing, the indexer throws KeyNotFoundException. Port falls back
            // to 0, and the last two fall back to 3000, only when their text is present but not a
            // number.
            var dic = connectionString.GetSpliterDictionary(",", "=");
            this.Address = dic["Server"];
            this.Database = dic["Database"];
            this.Port = dic["Port"].GetInteger();
            this.User = dic["User Id"];
            this.Password = dic["Password"];
            this.Expires = dic["ExpiresSecond"].GetInteger(3000);
            this.Timeout = dic["Connection Timeout"].GetInteger(3000);
        }
        #region PropertyChanged

        private void OnChangeProperty(string propertyeName = null)
        {
        }
        #endregion
    }
}

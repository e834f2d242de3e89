// Stand-in for SAP's Sybase.Data.AseClient driver, which no registry here serves: only the members
// that SybaseQueryTool calls, each handed on to MySqlConnector, talking to the server of ase-server.sh.
using System;
using MySqlConnector;

namespace Sybase.Data.AseClient
{
    public class AseException : Exception
    {
        public AseException(MySqlException inner) : base(inner.Message, inner)
        {
        }
    }

    public class AseConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public AseConnection(string connectionString)
        {
            Inner = new MySqlConnection(connectionString);
        }

        public void Open()
        {
            try
            {
                Inner.Open();
            }
            catch (MySqlException e)
            {
                throw new AseException(e);
            }
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class AseCommand : IDisposable
    {
        readonly MySqlCommand inner;

        public AseCommand(string commandText)
        {
            inner = new MySqlCommand(commandText);
        }

        public AseConnection Connection { get; set; }

        public int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public AseDataReader ExecuteReader()
        {
            inner.Connection = Connection.Inner;
            try
            {
                return new AseDataReader(inner.ExecuteReader());
            }
            catch (MySqlException e)
            {
                throw new AseException(e);
            }
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    /// <summary>
    /// The driver's reader implements IDataReader and so can be closed and disposed; this one has
    /// no Close or Dispose, and the wrapped reader stays open until its connection is disposed.
    /// </summary>
    public class AseDataReader
    {
        readonly MySqlDataReader inner;

        internal AseDataReader(MySqlDataReader reader)
        {
            inner = reader;
        }

        public int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public string GetName(int ordinal)
        {
            return inner.GetName(ordinal);
        }

        public object GetValue(int ordinal)
        {
            return inner.GetValue(ordinal);
        }

        public bool Read()
        {
            try
            {
                return inner.Read();
            }
            catch (MySqlException e)
            {
                throw new AseException(e);
            }
        }
    }
}

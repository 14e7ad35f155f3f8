using System;
using System.Data;
using System.Data.Common;
using Pcl = BribeRel.Net.PCL.BribeRelClient;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// A connection over the portable client's connection; each Open opens a new one from the
/// connection string.
/// </summary>
public class BribeRelConnection : DbConnection
{
	private Pcl.BribeRelConnection connection;

	public BribeRelConnection()
	{
	}

	public BribeRelConnection(string connectionString)
	{
		ConnectionString = connectionString;
	}

	public override string ConnectionString { get; set; }

	/// <summary>
	/// Database reads empty while closed, because the inner connection is then null.
	/// </summary>
	public override string Database => connection?.Database ?? string.Empty;

	/// <summary>
	/// DataSource gives the same text as Database.
	/// </summary>
	public override string DataSource => Database;

	/// <summary>
	/// This is the version of the portable client assembly, not one reported by a server.
	/// </summary>
	public override string ServerVersion => typeof(Pcl.BribeRelConnection).Assembly.GetName().Version.ToString();

	public override ConnectionState State => connection != null && connection.State == Pcl.ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;

	/// <summary>
	/// The portable client's connection while this one is open.
	/// </summary>
	internal Pcl.BribeRelConnection Inner => connection;

	public override void Open()
	{
		// A second Open on an open connection keeps the existing inner connection.
		if (State == ConnectionState.Open)
		{
			return;
		}
		try
		{
			connection = new Pcl.BribeRelConnection(ConnectionString);
			connection.Open();
		}
		catch (Exception e)
		{
			// Clearing the field on failure makes State report Closed and Inner return null.
			connection = null;
			throw new BribeRelExecutionException(e.Message);
		}
	}

	public override void Close()
	{
		connection?.Close();
		// The field is cleared even when it was already null, so Close can be called repeatedly.
		connection = null;
	}

	public override void ChangeDatabase(string databaseName)
	{
		throw new NotSupportedException();
	}

	protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
	{
		throw new NotSupportedException();
	}

	protected override DbCommand CreateDbCommand()
	{
		return new BribeRelCommand(null, this);
	}
}

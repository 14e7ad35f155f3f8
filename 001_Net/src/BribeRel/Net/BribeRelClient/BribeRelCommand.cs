using System;
using System.Data;
using System.Data.Common;
using Pcl = BribeRel.Net.PCL.BribeRelClient;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// A command run by the portable client's command on the connection's portable connection;
/// its failures are thrown as BribeRelExecutionException.
/// </summary>
public class BribeRelCommand : DbCommand
{
	/// <summary>
	/// Positions in this list follow the order parameters were added, and Build binds unnamed
	/// parameters by that position.
	/// </summary>
	private readonly BribeRelParameterCollection parameters = new BribeRelParameterCollection();

	public BribeRelCommand()
	{
	}

	public BribeRelCommand(string commandText, BribeRelConnection connection)
	{
		CommandText = commandText;
		DbConnection = connection;
	}

	public override string CommandText { get; set; }

	public override int CommandTimeout { get; set; }

	public override CommandType CommandType { get; set; } = CommandType.Text;

	public override bool DesignTimeVisible { get; set; }

	public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

	protected override DbConnection DbConnection { get; set; }

	protected override DbParameterCollection DbParameterCollection => parameters;

	protected override DbTransaction DbTransaction { get; set; }

	public override void Cancel()
	{
	}

	public override void Prepare()
	{
	}

	protected override DbParameter CreateDbParameter()
	{
		return new BribeRelParameter();
	}

	/// <summary>
	/// The portable command, with each parameter's value (DBNull as null); a parameter with no
	/// name is bound by its position.
	/// </summary>
	private Pcl.BribeRelCommand Build()
	{
		// DbConnection must be a BribeRelConnection, or the cast throws InvalidCastException,
		// which Run then wraps.
		Pcl.BribeRelCommand command = new Pcl.BribeRelCommand(CommandText, ((BribeRelConnection)DbConnection).Inner);
		for (int i = 0; i < parameters.Count; i++)
		{
			DbParameter parameter = parameters[i];
			// An unnamed parameter at index 2 is bound as "?2", so reordering the collection
			// changes its binding.
			command.Parameters.Add(string.IsNullOrEmpty(parameter.ParameterName) ? "?" + i : parameter.ParameterName, parameter.Value is DBNull ? null : parameter.Value);
		}
		return command;
	}

	private T Run<T>(Func<Pcl.BribeRelCommand, T> execute)
	{
		// Build runs inside the try, so its failures are wrapped too. A BribeRelException passes
		// through as is; anything else is rethrown keeping only its message.
		try
		{
			return execute(Build());
		}
		catch (Exception e) when (e is not BribeRelException)
		{
			throw new BribeRelExecutionException(e.Message);
		}
	}

	public override int ExecuteNonQuery()
	{
		return Run(command => command.ExecuteNonQuery());
	}

	public override object ExecuteScalar()
	{
		// A null scalar result becomes DBNull.Value, as ADO.NET callers expect.
		return Run(command => command.ExecuteScalar()) ?? DBNull.Value;
	}

	protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
	{
		// behavior is not passed on, so every reader is opened the same way.
		return new BribeRelDataReader(Run(command => command.ExecuteReader()));
	}
}

/*
 * Defines the exceptions of the BribeRel client: a base class exposing an integer error code
 * through DbException.ErrorCode, plus syntax, execution and busy subclasses that only forward to
 * its constructors.
 */
using System.Data.Common;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// The base of the BribeRel exceptions: an engine failure with its error code.
/// </summary>
public class BribeRelException : DbException
{
	private readonly int errorCode;

	public BribeRelException(int errorCode)
	{
		this.errorCode = errorCode;
	}

	public BribeRelException(int errorCode, string message)
		: base(message)
	{
		this.errorCode = errorCode;
	}

	/// <summary>
	/// The code stays at its default of 0 here, the same value the parameterless execution and busy
	/// constructors pass explicitly.
	/// </summary>
	public BribeRelException(string message)
		: base(message)
	{
	}

	/// <summary>
	/// Overrides the base property so callers read the code stored here rather than DbException's
	/// own value.
	/// </summary>
	public override int ErrorCode => errorCode;
}

public class BribeRelSyntaxException : BribeRelException
{
	public BribeRelSyntaxException(int errorCode)
		: base(errorCode)
	{
	}

	public BribeRelSyntaxException(int errorCode, string message)
		: base(errorCode, message)
	{
	}

	public BribeRelSyntaxException(string message)
		: base(message)
	{
	}
}
public class BribeRelExecutionException : BribeRelException
{
	public BribeRelExecutionException()
		: base(0)
	{
	}

	public BribeRelExecutionException(int errorCode)
		: base(errorCode)
	{
	}

	public BribeRelExecutionException(int errorCode, string message)
		: base(errorCode, message)
	{
	}

	public BribeRelExecutionException(string message)
		: base(message)
	{
	}
}
/// <summary>
/// Carries no message and no caller-supplied code, so ErrorCode is always 0.
/// </summary>
public class BribeRelBusyException : BribeRelException
{
	public BribeRelBusyException()
		: base(0)
	{
	}
}

/*
 * Connects ADO.NET's DbDataAdapter fill and update machinery to BribeRel commands, so the per-row
 * update events carry BribeRel-typed arguments. During Update, the base class calls
 * CreateRowUpdatingEvent and CreateRowUpdatedEvent to build argument objects. It then calls
 * OnRowUpdating and OnRowUpdated, which invoke the handlers attached through the RowUpdating and
 * RowUpdated events. The two handler fields are the only state, and the event accessors change
 * them without locks so concurrent subscriptions are not lost.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// Adapter that fills and writes back DataSets over BribeRel commands, raising typed RowUpdating
/// and RowUpdated events for each row sent.
/// </summary>
public class BribeRelDataAdapter : DbDataAdapter
{
	/// <summary>
	/// Multicast delegate of every RowUpdated subscriber; null when there are none, which
	/// OnRowUpdated checks before invoking.
	/// </summary>
	private BribeRelRowUpdatedEventHandler rowUpdatedHandler;

	private BribeRelRowUpdatingEventHandler rowUpdatingHandler;

	public event BribeRelRowUpdatedEventHandler RowUpdated
	{
		add
		{
			BribeRelRowUpdatedEventHandler current = rowUpdatedHandler;
			BribeRelRowUpdatedEventHandler original;
			// Compare-and-swap loop: a new combined delegate is built from the snapshot and stored
			// only if the field still holds that snapshot; otherwise CompareExchange returns the
			// newer value and the loop retries with it.
			do
			{
				original = current;
				// Delegates are immutable, so combining never alters a delegate another thread may
				// be invoking at that moment.
				BribeRelRowUpdatedEventHandler changed = (BribeRelRowUpdatedEventHandler)Delegate.Combine(original, value);
				current = Interlocked.CompareExchange(ref rowUpdatedHandler, changed, original);
			}
			while ((object)current != original);
		}
		remove
		{
			BribeRelRowUpdatedEventHandler current = rowUpdatedHandler;
			BribeRelRowUpdatedEventHandler original;
			do
			{
				original = current;
				// Removing a handler that was never added returns the same delegate, so the
				// exchange succeeds unchanged.
				BribeRelRowUpdatedEventHandler changed = (BribeRelRowUpdatedEventHandler)Delegate.Remove(original, value);
				current = Interlocked.CompareExchange(ref rowUpdatedHandler, changed, original);
			}
			while ((object)current != original);
		}
	}

	/// <summary>
	/// Uses the same lock-free pattern as RowUpdated, applied to the updating handlers.
	/// </summary>
	public event BribeRelRowUpdatingEventHandler RowUpdating
	{
		add
		{
			BribeRelRowUpdatingEventHandler current = rowUpdatingHandler;
			BribeRelRowUpdatingEventHandler original;
			do
			{
				original = current;
				BribeRelRowUpdatingEventHandler changed = (BribeRelRowUpdatingEventHandler)Delegate.Combine(original, value);
				current = Interlocked.CompareExchange(ref rowUpdatingHandler, changed, original);
			}
			while ((object)current != original);
		}
		remove
		{
			BribeRelRowUpdatingEventHandler current = rowUpdatingHandler;
			BribeRelRowUpdatingEventHandler original;
			do
			{
				original = current;
				BribeRelRowUpdatingEventHandler changed = (BribeRelRowUpdatingEventHandler)Delegate.Remove(original, value);
				current = Interlocked.CompareExchange(ref rowUpdatingHandler, changed, original);
			}
			while ((object)current != original);
		}
	}

	public BribeRelDataAdapter()
	{
	}

	public BribeRelDataAdapter(DbCommand selectCommand)
	{
		SelectCommand = selectCommand;
	}

	public BribeRelDataAdapter(string selectCommandText, BribeRelConnection selectConnection)
	{
		// The command comes from the connection, so it is bound to it; a null selectConnection
		// throws here.
		DbCommand dbCommand = selectConnection.CreateCommand();
		dbCommand.CommandText = selectCommandText;
		SelectCommand = dbCommand;
	}

	public BribeRelDataAdapter(string selectCommandText, string selectConnectionString)
		: this(selectCommandText, new BribeRelConnection(selectConnectionString))
	{
	}

	protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
	{
		return new BribeRelRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
	}

	protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
	{
		return new BribeRelRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
	}

	/// <summary>
	/// Called by the base Update for each row before its command runs; handlers may change the
	/// args, such as Status, to alter how that row is handled.
	/// </summary>
	protected override void OnRowUpdating(RowUpdatingEventArgs args)
	{
		// With no subscribers the event is simply skipped.
		if (rowUpdatingHandler != null)
		{
			rowUpdatingHandler(this, args);
		}
	}

	/// <summary>
	/// Called after each row's command has run, with the outcome in args.
	/// </summary>
	protected override void OnRowUpdated(RowUpdatedEventArgs args)
	{
		if (rowUpdatedHandler != null)
		{
			rowUpdatedHandler(this, args);
		}
	}
}

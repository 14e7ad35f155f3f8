using System;
using System.Collections.Generic;
using System.IO;
using BribeRel.Net.Server;
using System.Linq;
using System.Text;

internal class DatabaseCommands
{
	private static int Prepare(ref NativeDatabase.Database handle, string sql, ref string tail, ref NativeDatabase.Statement statement)
	{
		new UTF8Encoding();
		return NativeDatabase.Prepare(handle, sql, sql.Length, ref statement, ref tail);
	}

	public static string Execute(string sql)
	{
		NativeDatabase.Database handle = new NativeDatabase.Database();
		try
		{
			int flags = 196614;
			NativeDatabase.OpenV2(Settings.CacheDirectory, out handle, flags, string.Empty, string.Empty, Module.os<string>(3720991196u));
			string remaining = sql.Trim();
			string current = sql.Trim();
			DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
			string message = string.Empty;
			bool finished;
			do
			{
				NativeDatabase.Statement statement = null;
				current = remaining;
				if (Prepare(ref handle, current, ref remaining, ref statement) > 0)
				{
					message = NativeDatabase.GetErrorMessage(handle);
					return message.ToString();
				}
				if (statement == null)
				{
					message = Module.ow<string>(3226135635u);
					message += NativeDatabase.GetErrorMessage(handle);
					return message.ToString();
				}
				finished = remaining.Length == 0;
				try
				{
					int step;
					do
					{
						step = NativeDatabase.Step(statement);
						resultCode = (DbDiagnostics.SqliteResultCode)step;
					}
					while (step == (int)DbDiagnostics.SqliteResultCode.ROW);
					if (step > 0 && step < 100)
					{
						message = NativeDatabase.GetErrorMessage(handle);
						if (statement.ErrorMessage != null)
						{
							message = message + Module.ow<string>(3047913727u) + statement.ErrorMessage;
						}
						return message.ToString();
					}
				}
				catch
				{
					message = NativeDatabase.GetErrorMessage(handle);
					if (statement.ErrorMessage != null)
					{
						message = message + Module.os<string>(599322994u) + statement.ErrorMessage;
					}
					return message.ToString();
				}
				finally
				{
					NativeDatabase.FinalizeStatement(statement);
				}
			}
			while (!finished);
			return null;
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		finally
		{
			NativeDatabase.CloseDatabase(handle);
		}
	}

	public static string Execute(string sql, out int rowCount)
	{
		rowCount = 0;
		NativeDatabase.Database handle = new NativeDatabase.Database();
		try
		{
			int flags = 196614;
			NativeDatabase.OpenV2(Settings.CacheDirectory, out handle, flags, string.Empty, string.Empty, Module.ow<string>(897079661u));
			string remaining = sql.Trim();
			string current = sql.Trim();
			DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
			string message = string.Empty;
			bool finished;
			do
			{
				NativeDatabase.Statement statement = null;
				current = remaining;
				if (Prepare(ref handle, current, ref remaining, ref statement) > 0)
				{
					message = NativeDatabase.GetErrorMessage(handle);
					return message.ToString();
				}
				if (statement == null)
				{
					message = Module.ow<string>(3226135635u);
					message += NativeDatabase.GetErrorMessage(handle);
					return message.ToString();
				}
				finished = remaining.Length == 0;
				try
				{
					int step;
					while (true)
					{
						step = NativeDatabase.Step(statement);
						resultCode = (DbDiagnostics.SqliteResultCode)step;
						if (step != (int)DbDiagnostics.SqliteResultCode.ROW)
						{
							break;
						}
						rowCount++;
					}
					if (step > 0 && step < 100)
					{
						message = NativeDatabase.GetErrorMessage(handle);
						if (statement.ErrorMessage != null)
						{
							message = message + Module.ou<string>(49817840u) + statement.ErrorMessage;
						}
						return message.ToString();
					}
				}
				catch
				{
					message = NativeDatabase.GetErrorMessage(handle);
					if (statement.ErrorMessage != null)
					{
						message = message + Module.os<string>(599322994u) + statement.ErrorMessage;
					}
					return message.ToString();
				}
				finally
				{
					NativeDatabase.FinalizeStatement(statement);
				}
			}
			while (!finished);
			return null;
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		finally
		{
			NativeDatabase.CloseDatabase(handle);
		}
	}

	private static string[] SubCommands = new string[]
	{
		Module.ow<string>(3934768648u),
		Module.os<string>(247940391u),
		Module.ot<string>(1904722091u)
	};

	private static string[] KnownPermissions = new string[]
	{
		Module.ov<string>(2908776132u),
		Module.ou<string>(694522159u),
		Module.ou<string>(147153231u),
		Module.ow<string>(2003088810u),
		Module.ou<string>(3631922820u),
		Module.os<string>(1002013528u),
		Module.os<string>(2444064284u),
		Module.os<string>(3363698224u),
		Module.ou<string>(2782744510u),
		Module.ou<string>(2688948889u),
		Module.os<string>(2291474213u),
		Module.ou<string>(3730693029u),
		Module.os<string>(1047411090u),
		Module.ot<string>(3547950825u)
	};

	public static bool HandleRequest(ref ServerRequest request)
	{
		string result = string.Empty;
		string payload = request.CommandText.Trim();
		if (payload.EndsWith(Module.ov<string>(3589953236u)))
		{
			payload = payload.Substring(0, payload.Length - 1);
		}
		string[] separators = new string[1]
		{
			Module.ow<string>(4070902436u)
		};
		string[] parts = payload.Split(separators, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length > 2 && parts[0] != null && parts[0].Trim().Equals(Module.ou<string>(2268951980u), StringComparison.OrdinalIgnoreCase) && SubCommands.Contains(parts[1].ToLowerInvariant()))
		{
			string action = parts[1].Trim().ToLowerInvariant();
			if (action == Module.ou<string>(3568739411u))
			{
				string keyHash = string.Empty;
				if ((parts.Length == 3 || parts.Length == 6) && parts[2].Trim().Length > 1 && parts[2].Trim().Length < 256 && NativeDatabase.IsValidFolderName(parts[2].Trim()))
				{
					if (!request.DatabaseName.Equals(Module.ot<string>(2810939603u), StringComparison.OrdinalIgnoreCase))
					{
						request.Message = Module.ou<string>(2752037748u);
						return true;
					}
					if (parts.Length == 6 && parts[3].Trim().ToLowerInvariant() == Module.ov<string>(1008819816u) && parts[4].Trim().ToLowerInvariant() == Module.ov<string>(2780212886u) && parts[5].Trim().Length > 1 && parts[5].Trim().Length < 256)
					{
						keyHash = ServerHost.ComputeSha256Hex(parts[5].Trim());
					}
					result = CreateDatabase(parts[2], keyHash);
					if (result != null)
					{
						request.Message = result;
					}
					return true;
				}
				request.Message = Module.ot<string>(4246599776u);
				return true;
			}
			if (action == Module.ow<string>(1555842620u))
			{
				if (parts.Length != 3 || string.IsNullOrWhiteSpace(parts[2]) || parts[2].Trim().Length < 1 || parts[2].Trim().Length > 255 || !NativeDatabase.IsValidFolderName(parts[2]))
				{
					request.Message = Module.os<string>(1687806352u);
					return true;
				}
				if (request.DatabaseName.Equals(Module.os<string>(585846284u), StringComparison.OrdinalIgnoreCase))
				{
					request.Message = Module.ot<string>(3333107667u);
					return true;
				}
				if (!HasService(request.DatabaseName))
				{
					request.Message = string.Format(Module.os<string>(2689059277u), request.DatabaseName);
					return true;
				}
				result = AttachFile(parts[2].Trim(), request.DatabaseName);
				if (result != null)
				{
					request.Message = result;
				}
				return true;
			}
			if (action == Module.ov<string>(1200336963u))
			{
				if (parts.Length != 6 || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || parts[3].Trim().ToLowerInvariant() != Module.os<string>(4153555825u) || parts[4].Trim().ToLowerInvariant() != Module.os<string>(2874444118u))
				{
					request.Message = Module.os<string>(285104751u);
					return true;
				}
				if (string.IsNullOrWhiteSpace(parts[2]) || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || string.IsNullOrWhiteSpace(parts[5]) || parts[2].Trim().Length < 1 || parts[5].Trim().Length < 1 || parts[2].Trim().Length > 255 || parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(parts[2]))
				{
					request.Message = Module.os<string>(532284539u);
					return true;
				}
				if (!request.DatabaseName.Equals(Module.ov<string>(1229882123u), StringComparison.OrdinalIgnoreCase))
				{
					request.Message = Module.ow<string>(3331281233u);
					return true;
				}
				result = CreateUser(parts[2].Trim(), parts[5].Trim());
				if (result != null)
				{
					request.Message = result;
				}
				return true;
			}
			return true;
		}
		result = string.Empty;
		if (parts.Length > 2 && parts[0] != null && parts[0].Trim().Equals(Module.os<string>(2558984017u), StringComparison.OrdinalIgnoreCase))
		{
			string action = parts[1].Trim().ToLowerInvariant();
			if (action == Module.ow<string>(3934768648u))
			{
				if (!string.IsNullOrWhiteSpace(parts[2]) && HasService(parts[2]))
				{
					if (!request.DatabaseName.Trim().Equals(Module.ot<string>(2810939603u), StringComparison.OrdinalIgnoreCase))
					{
						request.Message = Module.ov<string>(235143651u);
						return true;
					}
					if (parts[2].Trim().Equals(Module.ow<string>(699183741u), StringComparison.OrdinalIgnoreCase))
					{
						request.Message = Module.ou<string>(3559795436u);
						return true;
					}
					result = DropDatabase(parts[2]);
					if (result != null)
					{
						request.Message = result;
					}
					return true;
				}
				request.Message = Module.os<string>(897005814u);
				return true;
			}
			if (action == Module.ov<string>(3700203310u))
			{
				if (request.DatabaseName.Trim().Equals(Module.ow<string>(699183741u), StringComparison.OrdinalIgnoreCase))
				{
					request.Message = Module.ou<string>(3103111976u);
					return true;
				}
				if (string.IsNullOrWhiteSpace(parts[2]))
				{
					request.Message = Module.ow<string>(2538257732u);
					return true;
				}
				if (HasEntry(request.DatabaseName.Trim(), parts[2].Trim()))
				{
					result = DetachFile(request.DatabaseName.Trim(), parts[2].Trim());
					if (result != null)
					{
						request.Message = result;
					}
					return true;
				}
				request.Message = string.Format(Module.ot<string>(2365381439u), parts[2], request.DatabaseName);
				return true;
			}
			if (action == Module.os<string>(1440626564u))
			{
				if (!request.DatabaseName.Trim().Equals(Module.ou<string>(1555419530u), StringComparison.OrdinalIgnoreCase))
				{
					request.Message = Module.ot<string>(2546382278u);
					return true;
				}
				if (string.IsNullOrWhiteSpace(parts[2]))
				{
					request.Message = Module.ow<string>(174825799u);
					return true;
				}
				if (!HasUser(parts[2].Trim()))
				{
					request.Message = Module.ov<string>(2793777329u);
					return true;
				}
				result = DropUser(parts[2].Trim());
				if (result != null)
				{
					request.Message = result;
				}
				return true;
			}
		}
		result = string.Empty;
		if (parts.Length > 2 && parts[0] != null && parts[0].Trim().Equals(Module.ow<string>(729379783u), StringComparison.OrdinalIgnoreCase) && parts.Length == 6 && parts[0] != null && parts[0].Trim().Equals(Module.ot<string>(4047300455u), StringComparison.OrdinalIgnoreCase) && parts[1] != null && parts[1].Trim().Equals(Module.ow<string>(2653780885u), StringComparison.OrdinalIgnoreCase))
		{
			if (parts.Length != 6 || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || parts[3].Trim().ToLowerInvariant() != Module.ow<string>(3848504914u) || parts[4].Trim().ToLowerInvariant() != Module.ov<string>(2027708741u))
			{
				request.Message = Module.ot<string>(367206950u);
				return true;
			}
			if (string.IsNullOrWhiteSpace(parts[2]) || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || string.IsNullOrWhiteSpace(parts[5]) || parts[2].Trim().Length < 2 || parts[5].Trim().Length < 2 || parts[2].Trim().Length > 40 || parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(parts[2]))
			{
				request.Message = Module.ow<string>(1808725134u);
				return true;
			}
			if (!request.DatabaseName.Equals(Module.os<string>(585846284u), StringComparison.OrdinalIgnoreCase))
			{
				request.Message = Module.ow<string>(1924248287u);
				return true;
			}
			result = ChangeUserKey(parts[2].Trim(), parts[5].Trim());
			if (result != null)
			{
				request.Message = result;
			}
			return true;
		}
		if (parts.Length > 6 && parts.Length < 22 && parts[0] != null && parts[0].Trim().Equals(Module.ow<string>(483920480u), StringComparison.OrdinalIgnoreCase))
		{
			if (!request.DatabaseName.Equals(Module.ou<string>(1555419530u), StringComparison.OrdinalIgnoreCase))
			{
				request.Message = Module.ou<string>(1048036406u);
				return true;
			}
			int index = 1;
			while (index < parts.Length && (string.IsNullOrWhiteSpace(parts[index]) || !(parts[index].Trim().ToLowerInvariant() == Module.ow<string>(2535014438u))))
			{
				index++;
			}
			if (index >= parts.Length - 4)
			{
				request.Message = Module.ov<string>(3107900856u);
				return true;
			}
			string database = string.Empty;
			if (string.IsNullOrWhiteSpace(parts[index + 2]) || !HasService(parts[index + 2]))
			{
				request.Message = string.Format(Module.ot<string>(2139295722u), parts[index + 2]);
				return true;
			}
			database = parts[index + 2].Trim();
			string user = string.Empty;
			if (string.IsNullOrWhiteSpace(parts[index + 4]) || !HasUser(parts[index + 4]))
			{
				request.Message = string.Format(Module.ot<string>(1524421931u), parts[index + 4]);
				return true;
			}
			user = parts[index + 4].Trim();
			if (string.IsNullOrWhiteSpace(parts[index]) || !parts[index].Trim().Equals(Module.ov<string>(3050784236u), StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(parts[index + 1]) || !parts[index + 1].Trim().Equals(Module.ot<string>(3153981472u), StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(parts[index + 3]) || !parts[index + 3].Trim().Equals(Module.ou<string>(995231790u), StringComparison.OrdinalIgnoreCase))
			{
				request.Message = Module.os<string>(2250446241u);
				return true;
			}
			string joined = string.Empty;
			for (int i = 1; i < index; i++)
			{
				if (!string.IsNullOrWhiteSpace(parts[i]))
				{
					joined += parts[i].Trim();
				}
			}
			string[] permissions = joined.ToLowerInvariant().Split(',');
			foreach (string permission in permissions)
			{
				KeywordMatcher matcher = new KeywordMatcher();
				matcher.Word = permission;
				if (!KnownPermissions.Any(matcher.Matches))
				{
					request.Message = string.Format(Module.os<string>(2930190658u), matcher.Word);
					return true;
				}
			}
			string sql = Module.ov<string>(1379174815u) + user + Module.ot<string>(629228304u) + database + Module.ow<string>(1607874870u);
			string queryResult = Execute(sql);
			if (queryResult != null)
			{
				request.Message = queryResult;
				return true;
			}
			foreach (string permission in permissions)
			{
				sql = string.Empty;
				if (permission == Module.ou<string>(3247607261u) || permission == Module.os<string>(1503801407u))
				{
					sql = Module.ou<string>(3019265531u);
					sql += Module.ov<string>(3935272634u);
					sql += Module.ov<string>(25875491u);
					sql = sql + Module.os<string>(719854175u) + user + Module.ou<string>(4160974181u) + database + Module.ov<string>(2075890062u);
				}
				else if (permission == Module.ot<string>(265903972u))
				{
					sql = Module.ov<string>(2781098034u);
					sql += Module.os<string>(1788950454u);
					sql += Module.ov<string>(25875491u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.os<string>(2363687157u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ot<string>(188742082u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ow<string>(972029217u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.ow<string>(2754746566u) + database + Module.os<string>(786892630u);
				}
				else if (permission == Module.ou<string>(48383022u))
				{
					sql = Module.os<string>(2753039019u);
					sql += Module.ov<string>(3746291346u);
					sql = sql + Module.ow<string>(558870036u) + user + Module.os<string>(2363687157u) + database + Module.ot<string>(498384285u);
				}
				else if (permission == Module.ot<string>(468400591u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ot<string>(491989689u);
					sql = sql + Module.os<string>(719854175u) + user + Module.os<string>(2363687157u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.ov<string>(607711520u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ou<string>(2764521493u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.ou<string>(4160974181u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ow<string>(2003088810u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ou<string>(2742758706u);
					sql = sql + Module.ow<string>(558870036u) + user + Module.os<string>(2363687157u) + database + Module.ot<string>(498384285u);
				}
				else if (permission == Module.ou<string>(2338879862u))
				{
					sql = Module.os<string>(2753039019u);
					sql += Module.os<string>(1782902047u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ov<string>(411445644u) + database + Module.os<string>(786892630u);
				}
				else if (permission == Module.os<string>(1967045030u))
				{
					sql = Module.ov<string>(2781098034u);
					sql += Module.os<string>(837395662u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ov<string>(411445644u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ou<string>(4086406778u))
				{
					sql = Module.os<string>(2753039019u);
					sql += Module.ou<string>(964189961u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ow<string>(2754746566u) + database + Module.ow<string>(3108305811u);
				}
				else if (permission == Module.ow<string>(3923454470u))
				{
					sql = Module.ou<string>(3019265531u);
					sql += Module.ov<string>(3289274567u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.ou<string>(4160974181u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.os<string>(1047411090u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.os<string>(3612119870u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.os<string>(2363687157u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ou<string>(208231688u))
				{
					sql = Module.os<string>(2753039019u);
					sql += Module.ot<string>(1585821310u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.os<string>(2363687157u) + database + Module.ot<string>(498384285u);
				}
				else
				{
					continue;
				}
				try
				{
					queryResult = Execute(sql);
				}
				catch
				{
				}
			}
			try
			{
				CommandProcessor.LoadListings(user);
			}
			catch
			{
			}
			return true;
		}
		if (parts.Length > 6 && parts.Length < 22 && parts[0] != null && parts[0].Trim().Equals(Module.ov<string>(1302656471u), StringComparison.OrdinalIgnoreCase))
		{
			if (!request.DatabaseName.Equals(Module.os<string>(585846284u), StringComparison.OrdinalIgnoreCase))
			{
				request.Message = Module.ow<string>(3819389970u);
				return true;
			}
			int index = 1;
			while (index < parts.Length && (string.IsNullOrWhiteSpace(parts[index]) || !(parts[index].Trim().ToLowerInvariant() == Module.ov<string>(3050784236u))))
			{
				index++;
			}
			if (index >= parts.Length - 4)
			{
				request.Message = Module.os<string>(3160973061u);
				return true;
			}
			string database = string.Empty;
			if (string.IsNullOrWhiteSpace(parts[index + 2]) || !HasService(parts[index + 2]))
			{
				request.Message = string.Format(Module.ow<string>(4213811762u), parts[index + 2]);
				return true;
			}
			database = parts[index + 2].Trim();
			string user = string.Empty;
			if (string.IsNullOrWhiteSpace(parts[index + 4]) || !HasUser(parts[index + 4]))
			{
				request.Message = string.Format(Module.ou<string>(683043615u), parts[index + 4]);
				return true;
			}
			user = parts[index + 4].Trim();
			if (string.IsNullOrWhiteSpace(parts[index]) || !parts[index].Trim().Equals(Module.ot<string>(232504306u), StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(parts[index + 1]) || !parts[index + 1].Trim().Equals(Module.os<string>(803657955u), StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(parts[index + 3]) || !parts[index + 3].Trim().Equals(Module.ot<string>(3742730194u), StringComparison.OrdinalIgnoreCase))
			{
				request.Message = Module.ot<string>(1305501474u);
				return true;
			}
			string joined = string.Empty;
			for (int j = 1; j < index; j++)
			{
				if (!string.IsNullOrWhiteSpace(parts[j]))
				{
					joined += parts[j].Trim();
				}
			}
			string[] permissions = joined.ToLowerInvariant().Split(',');
			foreach (string permission in permissions)
			{
				ReservedWordMatcher matcher = new ReservedWordMatcher();
				matcher.Word = permission;
				if (!KnownPermissions.Any(matcher.Matches))
				{
					request.Message = string.Format(Module.ov<string>(3805058677u), matcher.Word);
					return true;
				}
			}
			if (!HasAccess(user, database))
			{
				request.Message = string.Format(Module.ot<string>(2372546699u), user, database);
				return true;
			}
			string sql = string.Empty;
			sql = Module.ot<string>(1244102095u) + user + Module.ou<string>(3283288611u) + database + Module.ou<string>(182834581u);
			string queryResult = Execute(sql);
			if (queryResult != null)
			{
				request.Message = queryResult;
				return true;
			}
			foreach (string permission in permissions)
			{
				sql = string.Empty;
				if (permission == Module.ov<string>(2908776132u) || permission == Module.ov<string>(2977363910u))
				{
					sql = Module.ou<string>(2223991588u);
					sql = sql + Module.os<string>(719854175u) + user + Module.os<string>(2363687157u) + database + Module.ov<string>(416194373u);
					try
					{
						queryResult = Execute(sql);
					}
					catch
					{
					}
					try
					{
						CommandProcessor.LoadListings(user);
					}
					catch
					{
					}
					return true;
				}
				if (permission == Module.ot<string>(265903972u))
				{
					sql = Module.os<string>(2753039019u);
					sql += Module.os<string>(114438478u);
					sql = sql + Module.ot<string>(329287332u) + user + Module.ou<string>(4160974181u) + database + Module.ot<string>(498384285u);
				}
				else if (permission == Module.ou<string>(1199705781u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ov<string>(3284202849u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ou<string>(4160974181u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.os<string>(3363698224u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ov<string>(2643276500u);
					sql = sql + Module.ot<string>(329287332u) + user + Module.ow<string>(2754746566u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ov<string>(2200589727u))
				{
					sql = Module.ov<string>(2781098034u);
					sql += Module.ot<string>(1685140307u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.ou<string>(4160974181u) + database + Module.ot<string>(498384285u);
				}
				else if (permission == Module.os<string>(2368930665u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ow<string>(2322849996u);
					sql = sql + Module.ow<string>(558870036u) + user + Module.ot<string>(2616930898u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ou<string>(3987636569u))
				{
					sql = Module.ov<string>(2781098034u);
					sql += Module.ot<string>(3131824365u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.os<string>(2363687157u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ov<string>(1511924631u))
				{
					sql = Module.ou<string>(3019265531u);
					sql += Module.ou<string>(700166881u);
					sql = sql + Module.ot<string>(329287332u) + user + Module.ot<string>(2616930898u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.os<string>(1967045030u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ot<string>(4081252111u);
					sql = sql + Module.ov<string>(1693298342u) + user + Module.ow<string>(2754746566u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.ou<string>(4086406778u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ot<string>(1847842664u);
					sql = sql + Module.os<string>(719854175u) + user + Module.ov<string>(411445644u) + database + Module.ov<string>(416194373u);
				}
				else if (permission == Module.ov<string>(4062950732u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ou<string>(3216565432u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ov<string>(411445644u) + database + Module.ot<string>(498384285u);
				}
				else if (permission == Module.ou<string>(3374979280u))
				{
					sql = Module.ow<string>(67662480u);
					sql += Module.ow<string>(979307953u);
					sql = sql + Module.ow<string>(558870036u) + user + Module.ov<string>(411445644u) + database + Module.ou<string>(3299406676u);
				}
				else if (permission == Module.ou<string>(208231688u))
				{
					sql = Module.ot<string>(4280551432u);
					sql += Module.ov<string>(2837329506u);
					sql = sql + Module.ou<string>(577434383u) + user + Module.ot<string>(2616930898u) + database + Module.os<string>(786892630u);
				}
				else
				{
					continue;
				}
				try
				{
					queryResult = Execute(sql);
				}
				catch
				{
				}
			}
			try
			{
				CommandProcessor.LoadListings(user);
			}
			catch
			{
			}
			return true;
		}
		return false;
	}

	private static bool HasService(string serviceName)
	{
		if (ServerHost.DatabaseRegistry.ContainsKey(serviceName))
		{
			return true;
		}
		return false;
	}

	private static bool HasEntry(string serviceName, string entryName)
	{
		if (ServerHost.DatabaseRegistry.ContainsKey(serviceName))
		{
			if (ServerHost.DatabaseRegistry[serviceName].Label.Equals(entryName, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (ServerHost.AttachmentRegistry.ContainsKey(serviceName))
			{
				foreach (ExtractTarget item in ServerHost.AttachmentRegistry[serviceName])
				{
					if (item.Name.Equals(entryName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		return false;
	}

	private static bool HasUser(string userName)
	{
		if (ServerHost.UserRegistry.ContainsKey(userName.Trim()))
		{
			return true;
		}
		return false;
	}

	private static bool HasAccess(string userName, string databaseName)
	{
		ColumnMatcher matcher = new ColumnMatcher();
		matcher.ColumnName = databaseName;
		if (ServerHost.GrantRegistry.ContainsKey(userName.Trim()))
		{
			if (ServerHost.GrantRegistry[userName.Trim()].Any(matcher.Matches))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	private static string CreateDatabase(string name, string keyHash = "")
	{
		if (HasService(name))
		{
			return string.Format(Module.os<string>(95856298u), name);
		}
		string folder = Path.Combine(Settings.TempDirectory, name);
		try
		{
			if (Directory.Exists(folder) && Directory.GetFiles(folder, Module.ot<string>(2668410372u), SearchOption.AllDirectories).Length != 0)
			{
				return Module.ov<string>(3927665057u) + folder;
			}
			Directory.CreateDirectory(folder);
			string backupFolder = Path.Combine(Settings.BackupDirectory, name);
			if (!Directory.Exists(backupFolder) || Directory.GetFiles(backupFolder, Module.ou<string>(694522159u), SearchOption.AllDirectories).Length == 0)
			{
				Directory.CreateDirectory(backupFolder);
			}
			if (!Directory.Exists(folder))
			{
				return Module.ov<string>(2004886010u) + folder;
			}
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		try
		{
			File.Create(Path.Combine(folder, name + Module.os<string>(3117760294u)), 1, FileOptions.RandomAccess).Close();
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		string sql = Module.os<string>(2234048856u) + name + Module.ou<string>(419020535u);
		sql = sql + Module.ov<string>(1172442514u) + folder + Module.ow<string>(290348952u) + name + Module.ow<string>(2568453774u);
		sql = sql + Module.ot<string>(3249441844u) + Settings.BackupDirectory + Module.ot<string>(629228304u) + Settings.CertificatePath + Module.ot<string>(1140044472u);
		sql = sql + Module.ot<string>(3249441844u) + keyHash + Module.os<string>(2419433697u);
		string error = Execute(sql);
		if (error != null)
		{
			return error;
		}
		NativeDatabase.Database handle = new NativeDatabase.Database();
		try
		{
			int flags = 196614;
			NativeDatabase.OpenV2(Path.Combine(folder, name + Module.ot<string>(3195207725u)), out handle, flags, string.Empty, Module.ov<string>(3684545582u), string.Empty);
			ArchiveEntry entry = new ArchiveEntry();
			entry.FileName = name;
			entry.Archive = handle;
			entry.SourceFolder = folder;
			entry.SourceFile = name + Module.ou<string>(291648516u);
			entry.Label = Module.ow<string>(3191759676u);
			entry.Overwrite = false;
			entry.Status = 1;
			entry.Target = keyHash;
			ServerHost.DatabaseRegistry.TryAdd(name, entry);
			if (!string.IsNullOrWhiteSpace(keyHash))
			{
				string keySql = Module.ow<string>(249775355u) + keyHash + Module.ot<string>(498384285u);
				NativeDatabase.Exec(handle, keySql, 0, 0, 0);
			}
		}
		catch
		{
		}
		return null;
	}

	private static string AttachFile(string entryName, string serviceName)
	{
		if (!HasService(serviceName))
		{
			return string.Format(Module.ou<string>(1719143033u), serviceName);
		}
		if (HasEntry(serviceName, entryName))
		{
			return string.Format(Module.os<string>(2802737152u), entryName, serviceName);
		}
		string filePath = Path.Combine(ServerHost.DatabaseRegistry[serviceName].SourceFolder, entryName + Module.ov<string>(2518134261u));
		try
		{
			if (!Directory.Exists(ServerHost.DatabaseRegistry[serviceName].SourceFolder))
			{
				return Module.os<string>(1653263746u) + ServerHost.DatabaseRegistry[serviceName].SourceFolder;
			}
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		try
		{
			if (File.Exists(filePath))
			{
				return string.Format(Module.os<string>(4119013219u), filePath);
			}
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		string error = Execute(Module.ow<string>(1999197843u) + serviceName + Module.ov<string>(2832257788u) + entryName + Module.ow<string>(3536311414u) + filePath + Module.os<string>(39304859u) + Module.ov<string>(973317790u));
		if (error != null)
		{
			return error;
		}
		try
		{
			File.Create(filePath, 1, FileOptions.None).Close();
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		try
		{
			ExtractTarget target = new ExtractTarget();
			target.Id = serviceName;
			target.Name = entryName;
			target.Path = filePath;
			target.Argument = string.Empty;
			target.Weight = 1;
			ServerHost.AttachmentRegistry.GetOrAdd(serviceName, new List<ExtractTarget>()).Add(target);
		}
		catch
		{
		}
		return null;
	}

	private static string CreateUser(string userName, string key)
	{
		if (HasUser(userName))
		{
			return string.Format(Module.ov<string>(2768418739u), userName);
		}
		userName = userName.Trim();
		key = ServerHost.ComputeSha256Hex(key);
		string error = Execute(Module.ow<string>(3833947442u) + userName.Trim() + Module.ov<string>(2832257788u) + key + Module.ou<string>(3115595721u));
		if (error != null)
		{
			return error;
		}
		try
		{
			RetryPolicy policy = new RetryPolicy();
			policy.UserName = userName;
			policy.KeyHash = key;
			policy.DbNoBlocking = 1;
			policy.ProcessNoBlocking = 1;
			policy.AuthorizationLevel = 0;
			policy.Status = 1;
			ServerHost.UserRegistry.TryAdd(userName, policy);
		}
		catch
		{
		}
		return null;
	}

	private static string ChangeUserKey(string userName, string key)
	{
		if (!HasUser(userName))
		{
			return string.Format(Module.ov<string>(1358887943u), userName);
		}
		key = ServerHost.ComputeSha256Hex(key);
		string error = Execute(Module.os<string>(3791456304u) + key + Module.ov<string>(2449223494u) + userName + Module.ow<string>(1489252898u));
		if (error != null)
		{
			return error;
		}
		if (ServerHost.UserRegistry.ContainsKey(userName))
		{
			ServerHost.UserRegistry[userName].KeyHash = key;
		}
		return null;
	}

	private static string DropDatabase(string name)
	{
		if (ServerHost.DatabaseRegistry.ContainsKey(name))
		{
			NativeDatabase.CloseDatabase(ServerHost.DatabaseRegistry[name].Archive);
			string error = Execute(Module.ov<string>(838032115u) + Module.os<string>(1986432109u) + name + Module.ou<string>(3716774466u) + Module.ow<string>(2364504691u) + name + Module.ow<string>(1046978773u) + Module.ov<string>(3018703217u) + name + Module.os<string>(3055528388u) + Module.ov<string>(454997821u));
			if (error != null)
			{
				return error;
			}
			try
			{
				List<ExtractTarget> targets = ServerHost.AttachmentRegistry[name];
				foreach (ExtractTarget item in targets)
				{
					if (File.Exists(item.Path))
					{
						File.Delete(item.Path);
					}
				}
				ServerHost.AttachmentRegistry.TryRemove(name, out targets);
			}
			catch
			{
			}
			try
			{
				ArchiveEntry entry = ServerHost.DatabaseRegistry[name];
				string path = Path.Combine(entry.SourceFolder, entry.SourceFile);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				if (Directory.Exists(entry.SourceFolder))
				{
					Directory.Delete(entry.SourceFolder, true);
				}
			}
			catch
			{
			}
			try
			{
				string backupPath = Path.Combine(Settings.BackupDirectory, name);
				if (Directory.Exists(backupPath))
				{
					Directory.Delete(backupPath, true);
				}
			}
			catch
			{
			}
			try
			{
				ArchiveEntry removed;
				ServerHost.DatabaseRegistry.TryRemove(name, out removed);
			}
			catch
			{
			}
		}
		return null;
	}

	private static string DetachFile(string serviceName, string entryName)
	{
		EntryQuery query = new EntryQuery();
		query.PageName = serviceName;
		new List<ExtractTarget>();
		if (!ServerHost.DatabaseRegistry.ContainsKey(query.PageName))
		{
			return string.Format(Module.ov<string>(1673011470u), query.PageName);
		}
		if (!ServerHost.AttachmentRegistry.ContainsKey(query.PageName))
		{
			return string.Format(Module.ou<string>(2192949759u), query.PageName);
		}
		foreach (ExtractTarget item in ServerHost.AttachmentRegistry[query.PageName].Where(query.EntryFilter ?? (query.EntryFilter = query.IsOwnedBy)))
		{
			try
			{
				if (item.Id.Equals(query.PageName, StringComparison.OrdinalIgnoreCase) && item.Name.Equals(entryName, StringComparison.OrdinalIgnoreCase))
				{
					string sql = Module.ot<string>(684123750u) + entryName + Module.ou<string>(3716774466u);
					NativeDatabase.Exec(ServerHost.DatabaseRegistry[query.PageName].Archive, sql, 0, 0, 0);
					sql = Module.ot<string>(2834528701u) + query.PageName + Module.ot<string>(827204971u);
					string error = Execute(sql);
					if (error != null)
					{
						return error;
					}
					if (File.Exists(item.Path))
					{
						File.Delete(item.Path);
					}
					ServerHost.AttachmentRegistry[query.PageName].Remove(item);
					break;
				}
			}
			catch
			{
			}
		}
		return null;
	}

	private static string DropUser(string userName)
	{
		if (!ServerHost.UserRegistry.ContainsKey(userName))
		{
			return string.Format(Module.ot<string>(1270227164u), userName);
		}
		string error = Execute(Module.ou<string>(1274943318u) + Module.ow<string>(2636124594u) + userName + Module.ow<string>(1046978773u) + Module.os<string>(2975151261u) + userName + Module.ov<string>(3146381315u) + Module.ou<string>(1173973607u));
		if (error != null)
		{
			return error;
		}
		if (ServerHost.GrantRegistry.ContainsKey(userName))
		{
			ServerHost.GrantRegistry.TryRemove(userName, out _);
		}
		if (ServerHost.UserRegistry.ContainsKey(userName))
		{
			ServerHost.UserRegistry.TryRemove(userName, out _);
		}
		return null;
	}

	private sealed class KeywordMatcher
	{
		public string Word;

		internal bool Matches(string candidate)
		{
			return candidate.ToLowerInvariant().Equals(Word);
		}
	}

	private sealed class ReservedWordMatcher
	{
		public string Word;

		internal bool Matches(string candidate)
		{
			return candidate.ToLowerInvariant().Equals(Word);
		}
	}

	private sealed class ColumnMatcher
	{
		public string ColumnName;

		internal bool Matches(Account account)
		{
			return account.UserName.Equals(ColumnName, StringComparison.OrdinalIgnoreCase);
		}
	}

	private sealed class EntryQuery
	{
		public string PageName;

		public Func<ExtractTarget, bool> EntryFilter;

		internal bool IsOwnedBy(ExtractTarget target)
		{
			return target.Id.Equals(PageName, StringComparison.OrdinalIgnoreCase);
		}
	}
}

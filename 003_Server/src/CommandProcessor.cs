using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using BribeRel.Net.Server;
using EntityKeyValue = System.Collections.Generic.KeyValuePair<string, ArchiveEntry>;
using Stmt = NativeDatabase.Statement;

internal class CommandProcessor
{

    #region methods 
    #region DAL_SQL 


    #region database 
    #region main 

    public static string RunCommand(string command)
    {
        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "", "main");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string sql = string.Empty;
        if (NativeDatabase.Prepare(db, command, -1, ref statement, ref tail) > 0) { sql = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(sql); NativeDatabase.CloseDatabase(db); return sql; }
        do { rc = NativeDatabase.Step(statement); resultCode = (DbDiagnostics.SqliteResultCode)rc; } while (rc == (int)DbDiagnostics.SqliteResultCode.ROW);
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(statement); }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { sql = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { sql += ":" + statement.ErrorMessage; } ServerHost.WriteLog(sql); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return sql; }
        NativeDatabase.CloseDatabase(db);
        return null;
    }

    public static bool InitializeSchema()
    {
        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "", "main");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string sql = string.Empty;
        string error = string.Empty;
        RunCommand(EntityTableSql);
        RunCommand(EntityLinkTableSql);
        RunCommand(TaskTableSql);
        RunCommand(ExtraTableSql);
        RunCommand(BuildAttachSql());

        NativeDatabase.Exec(db, EntitySeedSql, (NativeDatabase.RowCallback)null, null, ref error);
        NativeDatabase.GetErrorMessage(db);
        int count = 0;
        sql = "select count(*) from main.entity;";
        if (NativeDatabase.Prepare(db, sql, -1, ref statement, ref tail) > 0) { error = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(error); NativeDatabase.CloseDatabase(db); return false; }
        do { rc = NativeDatabase.Step(statement); resultCode = (DbDiagnostics.SqliteResultCode)rc; if (rc == (int)DbDiagnostics.SqliteResultCode.ROW) { count = (int)NativeDatabase.ColumnInt64(statement, 0); } } while (rc == (int)DbDiagnostics.SqliteResultCode.ROW);
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(statement); }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { error = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { error += ":" + statement.ErrorMessage; } ServerHost.WriteLog(error); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return false; }
        if (count < 4) { ServerHost.WriteLog("cannot found the first 4 classes: core.entity, core.entityRight, core.flag, core.project!"); return false; }
        NativeDatabase.CloseDatabase(db);
        return true;
    }

    #endregion

    #region cache 
    public static bool LoadPages()
    {
        ServerHost.DatabaseRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "", "sezam_core");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string error = string.Empty;
        string sql = string.Empty;
        sql = "Select * from entity where flags&0x1<>1 order by type asc, name asc limit 1000000;";
        if (NativeDatabase.Prepare(db, sql, -1, ref statement, ref tail) > 0) { error = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(error); NativeDatabase.CloseDatabase(db); return false; }
        while ((rc = NativeDatabase.Step(statement)) == (int)DbDiagnostics.SqliteResultCode.ROW)
        {
            ArchiveEntry entry = new ArchiveEntry();
            for (int i = 0; i < NativeDatabase.ColumnCount(statement); i++)
            {
                string columnName = NativeDatabase.ColumnName(statement, i);
                object columnValue = NativeDatabase.ColumnText(statement, i);
                switch (Fnv1aHasher.ComputeHash(columnName))
                {
                    case 1700157787U://{ "id", dr.intId },
                        if (columnName == "id") { entry.FileName = columnValue.ToString(); }
                        break;

                    case 4201882325U://{ "name", dr.text },
                        if (columnName == "name") { entry.Label = columnValue.ToString(); }
                        break;

                    case 2485283368U://{ "type", dr.text },
                        if (columnName == "type") { entry.SourceFolder = columnValue.ToString(); }
                        break;

                    case 1610471560U://{ "value", dr.text },
                        if (columnName == "value") { entry.SourceFile = columnValue.ToString(); }
                        break;

                    case 2391198667U://{ "project", dr.text },
                        if (columnName == "project") { entry.Target = columnValue.ToString(); }
                        break;

                    case 1202781175U://{ "isEnum", dr.intId },
                        if (columnName == "isEnum")
                        {
                            int number = 0;
                            Int32.TryParse(columnValue.ToString(), out number);
                            if (number > 0 && !entry.FileName.Equals("1", StringComparison.OrdinalIgnoreCase))
                            { entry.Overwrite = true; }
                            else { entry.Overwrite = false; }
                        }
                        break;

                    case 6222351U://{ "flags", dr.intId },
                        if (columnName == "flags")
                        {
                            int number = 0;
                            Int32.TryParse(columnValue.ToString(), out number);
                            entry.Status = number;
                        }
                        break;
                }
            }

            ServerHost.DatabaseRegistry.TryAdd(entry.FileName, entry);

        }
        resultCode = (DbDiagnostics.SqliteResultCode)rc;
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(statement); }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { error = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { error += ":" + statement.ErrorMessage; } ServerHost.WriteLog(error); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;

    }

    public static bool LoadItems()
    {
        ServerHost.AttachmentRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "main", "");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string error = string.Empty;
        string sql = string.Empty;
        List<ExtractTarget> targets = new List<ExtractTarget>();
        sql = "Select * from card where flags&0x1<>1 order by id limit 1000000;";
        if (NativeDatabase.Prepare(db, sql, -1, ref statement, ref tail) > 0) { error = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(error); NativeDatabase.CloseDatabase(db); return false; }
        while ((rc = NativeDatabase.Step(statement)) == (int)DbDiagnostics.SqliteResultCode.ROW)
        {
            ExtractTarget target = new ExtractTarget();
            for (int i = 0; i < NativeDatabase.ColumnCount(statement); i++)
            {
                string columnName = NativeDatabase.ColumnName(statement, i);
                object columnValue = NativeDatabase.ColumnText(statement, i);
                switch (columnName)
                {
                    case "userKey":
                        target.Id = columnValue.ToString().Trim();
                        break;

                    case "entityType":
                        target.Name = columnValue.ToString();
                        break;

                    case "entityName":
                        target.Path = columnValue.ToString();
                        break;

                    case "right":
                        target.Argument = columnValue.ToString();
                        break;

                    case "flags":
                        Int32 flags = 0;
                        Int32.TryParse(columnValue.ToString(), out flags);
                        target.Weight = flags;
                        break;

                    default:
                        break;
                }
            }

            targets.Add(target);

        }
        resultCode = (DbDiagnostics.SqliteResultCode)rc;
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE)
        {
            foreach (EntityKeyValue database in ServerHost.DatabaseRegistry)
            { ServerHost.AttachmentRegistry.TryAdd(database.Key, targets.Where(t => (t.Id.Equals(database.Key))).ToList()); }
            NativeDatabase.FinalizeStatement(statement);
        }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { error = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { error += ":" + statement.ErrorMessage; } ServerHost.WriteLog(error); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;
    }

    public static bool LoadEntries()
    {
        ServerHost.UserRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "", "sezam_core");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string error = string.Empty;
        string sql = string.Empty;
        sql = "Select * from task order by id;";
        if (NativeDatabase.Prepare(db, sql, -1, ref statement, ref tail) > 0) { error = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(error); NativeDatabase.CloseDatabase(db); return false; }
        while ((rc = NativeDatabase.Step(statement)) == (int)DbDiagnostics.SqliteResultCode.ROW)
        {
            RetryPolicy user = new RetryPolicy();
            for (int i = 0; i < NativeDatabase.ColumnCount(statement); i++)
            {
                string columnName = NativeDatabase.ColumnName(statement, i);
                object columnValue = NativeDatabase.ColumnText(statement, i);
                switch (columnName)
                {
                    case "category":
                        user.UserName = columnValue.ToString();
                        break;

                    case "clientKey":
                        user.KeyHash = columnValue.ToString();
                        break;

                    case "reqData":
                        Int32 level = 0;
                        Int32.TryParse(columnValue.ToString(), out level);
                        user.AuthorizationLevel = level;
                        break;

                    case "isDbNoBlocking":
                        if (columnValue.ToString() == "1") { user.DbNoBlocking = 1; }
                        else { user.DbNoBlocking = 0; }
                        break;

                    case "isProcessNoBlocking":
                        if (columnValue.ToString() == "1") { user.ProcessNoBlocking = 1; }
                        else { user.ProcessNoBlocking = 0; }
                        break;

                    case "flags":
                        Int32 status = 0;
                        Int32.TryParse(columnValue.ToString(), out status);
                        user.Status = status;
                        break;

                    default:
                        break;
                }
            }

            ServerHost.UserRegistry.TryAdd(user.UserName, user);
        }
        resultCode = (DbDiagnostics.SqliteResultCode)rc;
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(statement); }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { error = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { error += ":" + statement.ErrorMessage; } ServerHost.WriteLog(error); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db);
        return true;
    }

    public static bool LoadListings(string entityId = "")
    {
        if (string.IsNullOrWhiteSpace(entityId)) { ServerHost.GrantRegistry.Clear(); }

        // update Cache
        if (!string.IsNullOrWhiteSpace(entityId)) { List<Account> removed; ServerHost.GrantRegistry.TryRemove(entityId, out removed); }

        NativeDatabase.Database db = new NativeDatabase.Database();
        int rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, rc, "", "", "sezam_core");
        Stmt statement = null;
        string tail = null;
        DbDiagnostics.SqliteResultCode resultCode = DbDiagnostics.SqliteResultCode.Ok;
        string error = string.Empty;
        string sql = string.Empty;
        sql = "Select * from col";
        if (entityId.Trim().Length > 0)
        {
            long id;
            if (!long.TryParse(entityId.Trim(), out id)) { ServerHost.WriteLog("invalid entity id"); return false; }
            sql += " where entityId=" + id + "";
        }
        sql += " order by entityId,flags desc,name";
        if (NativeDatabase.Prepare(db, sql, -1, ref statement, ref tail) > 0) { error = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(error); NativeDatabase.CloseDatabase(db); return false; }
        while ((rc = NativeDatabase.Step(statement)) == (int)DbDiagnostics.SqliteResultCode.ROW)
        {
            Account grant = new Account();
            for (int i = 0; i < NativeDatabase.ColumnCount(statement); i++)
            {
                string columnName = NativeDatabase.ColumnName(statement, i);
                object columnValue = NativeDatabase.ColumnText(statement, i);
                Int32 number = -1;
                switch (Fnv1aHasher.ComputeHash(columnName))
                {
                    case 470340825U:
                        if (columnName == Module.os<string>(2005014289u)) { grant.DisplayName = columnValue.ToString(); }
                        break;

                    case 1700157787U:
                        if (columnName == Module.os<string>(1387064819u)) { grant.UserName = columnValue.ToString(); }
                        break;

                    case 2602745460U:
                        if (columnName == Module.ov<string>(1029549262u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Level = number; number = -1; }
                        break;

                    case 1549929917U:
                        if (columnName == Module.ov<string>(2824650211u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Tier = number; number = -1; }
                        break;

                    case 2612052972U:
                        if (columnName == Module.ot<string>(4217829399u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Quota = number; number = -1; }
                        break;

                    case 2972235851U:
                        if (columnName == Module.os<string>(1739252321u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Rank = number; number = -1; }
                        break;

                    case 739821363U:
                        if (columnName == Module.os<string>(1677457374u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Weight = number; number = -1; }
                        break;

                    case 3956430728U:
                        if (columnName == Module.ow<string>(1887854607u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Score = number; number = -1; }
                        break;

                    case 3485154004U:
                        if (columnName == Module.ow<string>(2766205219u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Limit = number; number = -1; }
                        break;

                    case 2682479018U:
                        if (columnName == Module.ow<string>(3644555831u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Priority = number; number = -1; }
                        break;

                    case 2686539661U:
                        if (columnName == Module.ow<string>(227939147u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Slot = number; number = -1; }
                        break;

                    case 1816677931U:
                        if (columnName == Module.ov<string>(2431472481u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Index = number; number = -1; }
                        break;

                    case 1316470948U:
                        if (columnName == Module.ow<string>(1984640371u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Capacity = number; number = -1; }
                        break;

                    case 1792066623U:
                        if (columnName == Module.os<string>(3253447002u)) { Int32.TryParse(columnValue.ToString(), out number); grant.Version = number; number = -1; }
                        break;
                }
            }
            if (!ServerHost.GrantRegistry.ContainsKey(grant.DisplayName)) { ServerHost.GrantRegistry.TryAdd(grant.DisplayName, new List<Account>()); }
            if (ServerHost.GrantRegistry.ContainsKey(grant.DisplayName)) { ServerHost.GrantRegistry[grant.DisplayName].Add(grant); }
        }
        resultCode = (DbDiagnostics.SqliteResultCode)rc;
        if (resultCode == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(statement); }
        else if (resultCode > DbDiagnostics.SqliteResultCode.Ok && resultCode < DbDiagnostics.SqliteResultCode.ROW) { error = NativeDatabase.GetErrorMessage(db); if (statement.ErrorMessage != null) { error += ":" + statement.ErrorMessage; } ServerHost.WriteLog(error); NativeDatabase.FinalizeStatement(statement); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;
    }
    #endregion
    #endregion

    #region command 
    public static bool ParseCommand(ref ServerRequest request)
    {
        string command = request.CommandText.Trim();
        if (command.EndsWith(Module.os<string>(1569896925u))) { command = command.Substring(0, command.Length - 1); }
        string[] separators = { Module.ot<string>(2561264788u) };
        string[] parts = command.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 2 && parts[0] != null && parts[0].Trim().Equals(Module.os<string>(2837279758u), StringComparison.OrdinalIgnoreCase) && CommandKinds.Contains(parts[1].ToLowerInvariant()))
        {
            string kind = parts[1].Trim().ToLowerInvariant();
            if (kind == Module.ov<string>(1048950986u))
            {
                if (parts[2].Trim().Length > 1 && parts[2].Trim().Length < 41 && NativeDatabase.IsValidFolderName(parts[2].Trim()))
                {
                    string error = CreateDatabase(parts[2]);
                    if (error != null) { request.Message = error; }
                    return true;
                }
                request.Message = Module.ow<string>(3741341595u);
                return true;
            }
            else if (kind == Module.ot<string>(3469023628u))
            {
                if (parts.Length != 5 || string.IsNullOrWhiteSpace(parts[3]) || parts[3].Trim().ToLowerInvariant() != Module.ot<string>(4253765036u))
                { request.Message = Module.ou<string>(330534569u); return true; }
                if (string.IsNullOrWhiteSpace(parts[2]) || string.IsNullOrWhiteSpace(parts[4]) || parts[2].Trim().Length < 2 || parts[4].Trim().Length < 2 || parts[2].Trim().Length > 40 || parts[4].Trim().Length > 40 || !NativeDatabase.IsValidFolderName(parts[2]))
                { request.Message = Module.ow<string>(1739036593u); return true; }
                if (!PatternExists(parts[4].Trim()))
                { request.Message = string.Format(Module.ot<string>(150270474u), parts[4]); return true; }
                if (parts[2].Trim().Length > 1 && parts[2].Trim().Length < 41 && NativeDatabase.IsValidFolderName(parts[2].Trim()))
                {
                    string error = CreateEntity(parts[2].Trim(), parts[4].Trim());
                    if (error != null) { request.Message = error; }
                    return true;
                }
                request.Message = Module.ov<string>(4162734381u);
                return true;
            }
            else if (kind == Module.os<string>(1440626564u))
            {
                if (parts.Length != 6 || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || parts[3].Trim().ToLowerInvariant() != Module.ot<string>(620740390u) || parts[4].Trim().ToLowerInvariant() != Module.ov<string>(2027708741u))
                { request.Message = Module.ov<string>(3245722390u); return true; }
                if (string.IsNullOrWhiteSpace(parts[2]) || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || string.IsNullOrWhiteSpace(parts[5]) || parts[2].Trim().Length < 2 || parts[5].Trim().Length < 2 || parts[2].Trim().Length > 40 || parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(parts[2]))
                { request.Message = Module.ou<string>(2056298698u); return true; }
                string error = CreateEntityRecord(parts[2].Trim(), parts[5].Trim());
                if (error != null) { request.Message = error; }
                return true;
            }
            return true;
        }
        if (parts.Length == 6 && parts[0] != null && parts[0].Trim().Equals(Module.ot<string>(4047300455u), StringComparison.OrdinalIgnoreCase) && parts[1] != null && parts[1].Trim().Equals(Module.os<string>(1440626564u), StringComparison.OrdinalIgnoreCase))
        {
            if (parts.Length != 6 || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || parts[3].Trim().ToLowerInvariant() != Module.ot<string>(620740390u) || parts[4].Trim().ToLowerInvariant() != Module.ow<string>(1619333523u))
            { request.Message = Module.ou<string>(1983166113u); return true; }
            if (string.IsNullOrWhiteSpace(parts[2]) || string.IsNullOrWhiteSpace(parts[3]) || string.IsNullOrWhiteSpace(parts[4]) || string.IsNullOrWhiteSpace(parts[5]) || parts[2].Trim().Length < 2 || parts[5].Trim().Length < 2 || parts[2].Trim().Length > 40 || parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(parts[2]))
            { request.Message = Module.ow<string>(1808725134u); return true; }
            string error = EditEntityComment(parts[2].Trim(), parts[5].Trim());
            if (error != null) { request.Message = error; }
            return true;
        }
        return false;
    }
    #endregion

    #region utility 
    #region helper 
    private static string[] CommandKinds = { "create", "database", "entity" };


    private static string EntityTableSql = @"CREATE TABLE entity(key TEXT PRIMARY KEY, type TEXT DEFAULT 'number', length INTEGER DEFAULT 0, id INTEGER DEFAULT 0, flagkey INTEGER DEFAULT 1, flaguk INTEGER DEFAULT 0, flagnn INTEGER DEFAULT 0, flaghi INTEGER DEFAULT 0, flagutf INTEGER DEFAULT 0, default_value TEXT, CHECK ((type = 'integer' OR type = 'number' OR type = 'text' OR type='blob') AND (length > -1 AND length < 1048576) AND (id >= 0) AND (flagkey IN (0,1)) AND (flaguk IN (0,1))));";
    private static string EntityLinkTableSql = @"CREATE TABLE entityLink (rowid INTEGER PRIMARY KEY, fentity INT, felement TEXT, fvalue INT, CHECK (fentity>0 AND fvalue>0));";
    private static string TaskTableSql = @"CREATE TABLE task (id INTEGER PRIMARY KEY, category INT, clientKey INT DEFAULT 0, reqData INT DEFAULT 0, isDbNoBlocking INT DEFAULT 0, isProcessNoBlocking INT DEFAULT 0, flags INT DEFAULT 0);";
    private static string ExtraTableSql = @"CREATE TABLE task (id INTEGER PRIMARY KEY, category INT, clientKey INT DEFAULT 0, reqData INT DEFAULT 0, isDbNoBlocking INT DEFAULT 0, isProcessNoBlocking INT DEFAULT 0, flags INT DEFAULT 0);";
    private static string EntitySeedSql = @"INSERT INTO entity (key, type, length, id, flagkey, flaguk, flagnn, flaghi, flagutf, default_value) VALUES ('entity', 'text', 63, 1, 1, 0, 2, 3, 0, ''),('tag','integer',3,1001,1,1,6,0,0,'0'),('entityLink','integer',2,1002,1,0,6,0,0,'0'),('task','integer',3,1003,1,0,6,0,0,'0');";

    private static bool PatternExists(string pattern)
    {
        if (ServerHost.DatabaseRegistry.ContainsKey(pattern)) { return true; }
        return false;
    }

    private static bool EntityExists(string entity, string pattern)
    {
        if (ServerHost.DatabaseRegistry.ContainsKey(entity))
        {
            if (ServerHost.DatabaseRegistry[entity].Label.Equals(pattern, StringComparison.OrdinalIgnoreCase)) { return true; }
            if (ServerHost.AttachmentRegistry.ContainsKey(entity))
            {
                foreach (ExtractTarget target in ServerHost.AttachmentRegistry[entity])
                {
                    if (target.Name.Equals(pattern, StringComparison.OrdinalIgnoreCase)) { return true; }
                }
                return false;
            }
            else { return false; }
        }
        else { return false; }
    }

    private static bool TaskExists(string entity)
    {
        if (ServerHost.UserRegistry.ContainsKey(entity.Trim())) { return true; }
        return false;
    }
    #endregion

    private static string CreateDatabase(string pattern)
    {
        if (PatternExists(pattern)) { return string.Format("ERROR: database '{0}' already exist!", pattern); }
        string dataPath = Path.Combine(Settings.TempDirectory, pattern);
        try
        {
            if (Directory.Exists(dataPath))
            {
                if (Directory.GetFiles(dataPath, "*", SearchOption.AllDirectories).Length > 0) return "ERROR: Database path already Exist:" + dataPath;
            }
            Directory.CreateDirectory(dataPath);
            if (!Directory.Exists(dataPath)) return "ERROR: Get Database path: " + dataPath;
        }
        catch (Exception e) { return e.Message; }
        try
        {
            File.Create(Path.Combine(dataPath, pattern + ".sqlite"), 1, FileOptions.RandomAccess).Close();
        }
        catch (Exception e) { return e.Message; }
        string sql = "ATTACH DATABASE \"" + pattern + "\" AS head; ATTACH DATABASE \"" + dataPath + "\\" + pattern + ".sqlite\" AS data;";
        sql += "VACUUM head; VACUUM data; VACUUM;";

        sql += "SELECT head.filePrivLoad(\"" + Settings.BackupDirectory + "\\\", \"" + Settings.CertificatePath + "\""; sql += ");";
        string ret = RunCommand(sql);
        if (ret != null) { return ret; }
        LoadPages(); return null;
    }

    private static string CreateEntity(string entity, string pattern)
    {
        if (!PatternExists(pattern)) { return string.Format("ERROR: pattern '{0}' not found!", pattern); }
        else if (EntityExists(pattern, entity)) { return string.Format("ERROR: entity '{0}' already exist in pattern '{1}'!!", entity, pattern); }

        string dataPath = Path.Combine(ServerHost.DatabaseRegistry[pattern].SourceFolder, entity + @".sqlite");
        try { if (!Directory.Exists(ServerHost.DatabaseRegistry[pattern].SourceFolder)) return "ERROR: pattern Path: " + ServerHost.DatabaseRegistry[pattern].SourceFolder; }
        catch (Exception e) { return e.Message; }
        try { if (File.Exists(dataPath)) { return string.Format("ERROR: data file for entity '{0}' already exist!", dataPath); } }
        catch (Exception e) { return e.Message; }
        string ret = RunCommand(string.Concat(Module.ot<string>(410969174u) + pattern + Module.ow<string>(1250927856u) + entity + Module.ow<string>(3536311414u) + dataPath + Module.os<string>(39304859u), Module.os<string>(831347255u)));
        if (ret != null) { return ret; }
        LoadItems(); return null;
    }

    private static string CreateEntityRecord(string entity, string comment)
    {
        if (TaskExists(entity)) { return string.Format("ERROR: entity '{0}' already exist!", entity); }
        comment = ServerHost.ComputeSha256Hex(comment);
        string ret = RunCommand(@"SELECT head.createEntity('" + entity.Trim() + @"','" + comment + @"');");
        if (ret != null) { return ret; }
        LoadEntries(); return null;
    }

    private static string EditEntityComment(string entity, string comment)
    {
        if (!TaskExists(entity)) { return string.Format("ERROR: entity '{0}' not exist!", entity); }
        comment = ServerHost.ComputeSha256Hex(comment);
        string ret = RunCommand("SELECT editEntityComment('" + comment + "','" + entity + "');");
        if (ret != null) { return ret; }
        LoadEntries(); return null;
    }

    private static string BuildAttachSql()
    {
        string folder = "";
        string fileName = "";
        try { folder = Path.GetDirectoryName(Settings.CacheDirectory); }
        catch { folder = ""; }
        try { fileName = Path.GetFileName(Settings.CacheDirectory); }
        catch { fileName = ""; }
        return Module.os<string>(1584983433u) + folder + Module.os<string>(3875697043u) + fileName + Module.os<string>(1399598592u);
    }

    #endregion
    #endregion
    #endregion


}

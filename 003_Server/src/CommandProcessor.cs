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

    public static string RunCommand(string Sql)
    {
        NativeDatabase.Database db = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, Rc, "", "", "main");
        Stmt pStmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string sql = string.Empty;
        if (NativeDatabase.Prepare(db, Sql, -1, ref pStmt, ref pzErr) > 0) { sql = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(sql); NativeDatabase.CloseDatabase(db); return sql; }
        do { Rc = NativeDatabase.Step(pStmt); RcNext = (DbDiagnostics.SqliteResultCode)Rc; } while (Rc == 100); // SQLITE_ROW
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(pStmt); }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { sql = NativeDatabase.GetErrorMessage(db); if (pStmt.ErrorMessage != null) { sql += ":" + pStmt.ErrorMessage; } ServerHost.WriteLog(sql); NativeDatabase.FinalizeStatement(pStmt); NativeDatabase.CloseDatabase(db); return sql; }
        NativeDatabase.CloseDatabase(db);
        return null;
    }

    public static bool InitializeSchema()
    {
        NativeDatabase.Database sqlite3 = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out sqlite3, Rc, "", "", "main");
        Stmt sqlite3_stmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string sql = string.Empty;
        string Err = string.Empty;
        RunCommand(EntityTableSql);
        RunCommand(EntityLinkTableSql);
        RunCommand(TaskTableSql);
        RunCommand(ExtraTableSql);
        RunCommand(BuildAttachSql());

        NativeDatabase.Exec(sqlite3, EntitySeedSql, (NativeDatabase.RowCallback)null, null, ref Err);
        NativeDatabase.GetErrorMessage(sqlite3);
        int I = 0;
        sql = "select count(*) from main.entity;";
        if (NativeDatabase.Prepare(sqlite3, sql, -1, ref sqlite3_stmt, ref pzErr) > 0) { Err = NativeDatabase.GetErrorMessage(sqlite3); ServerHost.WriteLog(Err); NativeDatabase.CloseDatabase(sqlite3); return false; }
        do { Rc = NativeDatabase.Step(sqlite3_stmt); RcNext = (DbDiagnostics.SqliteResultCode)Rc; if (Rc == 100) { I = (int)NativeDatabase.ColumnInt64(sqlite3_stmt, 0); } } while (Rc == 100); // SQLITE_ROW
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(sqlite3_stmt); }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { Err = NativeDatabase.GetErrorMessage(sqlite3); if (sqlite3_stmt.ErrorMessage != null) { Err += ":" + sqlite3_stmt.ErrorMessage; } ServerHost.WriteLog(Err); NativeDatabase.FinalizeStatement(sqlite3_stmt); NativeDatabase.CloseDatabase(sqlite3); return false; }
        if (I < 4) { ServerHost.WriteLog("cannot found the first 4 classes: core.entity, core.entityRight, core.flag, core.project!"); return false; }
        NativeDatabase.CloseDatabase(sqlite3);
        return true;
    }

    #endregion

    #region cachce 
    public static bool LoadPages()
    {
        ServerHost.ServiceRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, Rc, "", "", "sezam_core");
        Stmt pStmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string Err = string.Empty;
        string sql = string.Empty;
        sql = "Select * from entity where flags&0x1<>1 order by type asc, name asc limit 1000000;";
        if (NativeDatabase.Prepare(db, sql, -1, ref pStmt, ref pzErr) > 0) { Err = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(Err); NativeDatabase.CloseDatabase(db); return false; }
        while ((Rc = NativeDatabase.Step(pStmt)) == 100) // SQLITE_ROW
        {
            ArchiveEntry cNd = new ArchiveEntry();
            for (int I = 0; I < NativeDatabase.ColumnCount(pStmt); I++)
            {
                string Name = NativeDatabase.ColumnName(pStmt, I);
                object Value = NativeDatabase.ColumnText(pStmt, I);
                switch (Fnv1aHasher.ComputeHash(Name))
                {
                    case 1700157787U://{ "id", dr.intId },
                        if (Name == "id") { cNd.FileName = Value.ToString(); }
                        break;

                    case 4201882325U://{ "name", dr.text },
                        if (Name == "name") { cNd.Label = Value.ToString(); }
                        break;

                    case 2485283368U://{ "type", dr.text },
                        if (Name == "type") { cNd.SourceFolder = Value.ToString(); }
                        break;

                    case 1610471560U://{ "value", dr.text },
                        if (Name == "value") { cNd.SourceFile = Value.ToString(); }
                        break;

                    case 2391198667U://{ "project", dr.text },
                        if (Name == "project") { cNd.Target = Value.ToString(); }
                        break;

                    case 1202781175U://{ "isEnum", dr.intId },
                        if (Name == "isEnum")
                        {
                            int B = 0;
                            Int32.TryParse(Value.ToString(), out B);
                            if (B > 0 && !cNd.FileName.Equals("1", StringComparison.OrdinalIgnoreCase))
                            { cNd.Overwrite = true; }
                            else { cNd.Overwrite = false; }
                        }
                        break;

                    case 6222351U://{ "flags", dr.intId },
                        if (Name == "flags")
                        {
                            int B = 0;
                            Int32.TryParse(Value.ToString(), out B);
                            cNd.Status = B;
                        }
                        break;
                }
            }

            ServerHost.ServiceRegistry.TryAdd(cNd.FileName, cNd);

        }
        RcNext = (DbDiagnostics.SqliteResultCode)Rc;
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(pStmt); }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { Err = NativeDatabase.GetErrorMessage(db); if (pStmt.ErrorMessage != null) { Err += ":" + pStmt.ErrorMessage; } ServerHost.WriteLog(Err); NativeDatabase.FinalizeStatement(pStmt); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;

    }

    public static bool LoadItems()
    {
        ServerHost.SubscriberRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, Rc, "", "main", "");
        Stmt pStmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string Err = string.Empty;
        string sql = string.Empty;
        List<ExtractTarget> cneL = new List<ExtractTarget>();
        sql = "Select * from card where flags&0x1<>1 order by id limit 1000000;";
        if (NativeDatabase.Prepare(db, sql, -1, ref pStmt, ref pzErr) > 0) { Err = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(Err); NativeDatabase.CloseDatabase(db); return false; }
        while ((Rc = NativeDatabase.Step(pStmt)) == 100) // SQLITE_ROW
        {
            ExtractTarget cNe = new ExtractTarget();
            for (int I = 0; I < NativeDatabase.ColumnCount(pStmt); I++)
            {
                string Name = NativeDatabase.ColumnName(pStmt, I);
                object Value = NativeDatabase.ColumnText(pStmt, I);
                switch (Name)
                {
                    case "userKey":
                        cNe.Id = Value.ToString().Trim();
                        break;

                    case "entityType":
                        cNe.Name = Value.ToString();
                        break;

                    case "entityName":
                        cNe.Path = Value.ToString();
                        break;

                    case "right":
                        cNe.Argument = Value.ToString();
                        break;

                    case "flags":
                        Int32 B0 = 0;
                        Int32.TryParse(Value.ToString(), out B0);
                        cNe.Weight = B0;
                        break;

                    default:
                        break;
                }
            }

            cneL.Add(cNe);

        }
        RcNext = (DbDiagnostics.SqliteResultCode)Rc;
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE)
        {
            foreach (EntityKeyValue cEkv in ServerHost.ServiceRegistry)
            { ServerHost.SubscriberRegistry.TryAdd(cEkv.Key, cneL.Where(t => (t.Id.Equals(cEkv.Key))).ToList()); }
            NativeDatabase.FinalizeStatement(pStmt);
        }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { Err = NativeDatabase.GetErrorMessage(db); if (pStmt.ErrorMessage != null) { Err += ":" + pStmt.ErrorMessage; } ServerHost.WriteLog(Err); NativeDatabase.FinalizeStatement(pStmt); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;
    }

    public static bool LoadEntries()
    {
        ServerHost.ProviderRegistry.Clear();

        NativeDatabase.Database db = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, Rc, "", "", "sezam_core");
        Stmt pStmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string Err = string.Empty;
        string sql = string.Empty;
        sql = "Select * from task order by id;";
        if (NativeDatabase.Prepare(db, sql, -1, ref pStmt, ref pzErr) > 0) { Err = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(Err); NativeDatabase.CloseDatabase(db); return false; }
        while ((Rc = NativeDatabase.Step(pStmt)) == 100) // SQLITE_ROW
        {
            RetryPolicy cNf = new RetryPolicy();
            for (int I = 0; I < NativeDatabase.ColumnCount(pStmt); I++)
            {
                string Name = NativeDatabase.ColumnName(pStmt, I);
                object Value = NativeDatabase.ColumnText(pStmt, I);
                switch (Name)
                {
                    case "category":
                        cNf.PrimaryKey = Value.ToString();
                        break;

                    case "clientKey":
                        cNf.SecondaryKey = Value.ToString();
                        break;

                    case "reqData":
                        Int32 B0 = 0;
                        Int32.TryParse(Value.ToString(), out B0);
                        cNf.MaxAttempts = B0;
                        break;

                    case "isDbNoBlocking":
                        if (Value.ToString() == "1") { cNf.BackoffSeconds = 1; }
                        else { cNf.BackoffSeconds = 0; }
                        break;

                    case "isProcessNoBlocking":
                        if (Value.ToString() == "1") { cNf.Jitter = 1; }
                        else { cNf.Jitter = 0; }
                        break;

                    case "flags":
                        Int32 B1 = 0;
                        Int32.TryParse(Value.ToString(), out B1);
                        cNf.Timeout = B1;
                        break;

                    default:
                        break;
                }
            }

            ServerHost.ProviderRegistry.TryAdd(cNf.PrimaryKey, cNf);
        }
        RcNext = (DbDiagnostics.SqliteResultCode)Rc;
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(pStmt); }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { Err = NativeDatabase.GetErrorMessage(db); if (pStmt.ErrorMessage != null) { Err += ":" + pStmt.ErrorMessage; } ServerHost.WriteLog(Err); NativeDatabase.FinalizeStatement(pStmt); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db);
        return true;
    }

    public static bool LoadListings(string xId = "")
    {
        if (string.IsNullOrWhiteSpace(xId)) { ServerHost.ListenerRegistry.Clear(); }

        // update Cache
        if (!string.IsNullOrWhiteSpace(xId)) { List<Account> cNgLarb; ServerHost.ListenerRegistry.TryRemove(xId, out cNgLarb); }

        NativeDatabase.Database db = new NativeDatabase.Database();
        int Rc = 196614;
        NativeDatabase.OpenV2(Settings.CacheDirectory, out db, Rc, "", "", "sezam_core");
        Stmt pStmt = null;
        string pzErr = null;
        DbDiagnostics.SqliteResultCode RcNext = DbDiagnostics.SqliteResultCode.Ok;
        string Err = string.Empty;
        string sql = string.Empty;
        sql = "Select * from col";
        if (xId.Trim().Length > 0)
        {
            long EntityId;
            if (!long.TryParse(xId.Trim(), out EntityId)) { ServerHost.WriteLog("invalid entity id"); return false; }
            sql += " where entityId=" + EntityId + "";
        }
        sql += " order by entityId,flags desc,name";
        if (NativeDatabase.Prepare(db, sql, -1, ref pStmt, ref pzErr) > 0) { Err = NativeDatabase.GetErrorMessage(db); ServerHost.WriteLog(Err); NativeDatabase.CloseDatabase(db); return false; }
        while ((Rc = NativeDatabase.Step(pStmt)) == 100) // SQLITE_ROW
        {
            Account Ng = new Account();
            for (int I = 0; I < NativeDatabase.ColumnCount(pStmt); I++)
            {
                string Name = NativeDatabase.ColumnName(pStmt, I);
                object Value = NativeDatabase.ColumnText(pStmt, I);
                Int32 B0 = -1;
                switch (Fnv1aHasher.ComputeHash(Name))
                {
                    case 470340825U:
                        if (Name == Module.os<string>(2005014289u)) { Ng.DisplayName = Value.ToString(); }
                        break;

                    case 1700157787U:
                        if (Name == Module.os<string>(1387064819u)) { Ng.UserName = Value.ToString(); }
                        break;

                    case 2602745460U:
                        if (Name == Module.ov<string>(1029549262u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Level = B0; B0 = -1; }
                        break;

                    case 1549929917U:
                        if (Name == Module.ov<string>(2824650211u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Tier = B0; B0 = -1; }
                        break;

                    case 2612052972U:
                        if (Name == Module.ot<string>(4217829399u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Quota = B0; B0 = -1; }
                        break;

                    case 2972235851U:
                        if (Name == Module.os<string>(1739252321u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Rank = B0; B0 = -1; }
                        break;

                    case 739821363U:
                        if (Name == Module.os<string>(1677457374u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Weight = B0; B0 = -1; }
                        break;

                    case 3956430728U:
                        if (Name == Module.ow<string>(1887854607u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Score = B0; B0 = -1; }
                        break;

                    case 3485154004U:
                        if (Name == Module.ow<string>(2766205219u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Limit = B0; B0 = -1; }
                        break;

                    case 2682479018U:
                        if (Name == Module.ow<string>(3644555831u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Priority = B0; B0 = -1; }
                        break;

                    case 2686539661U:
                        if (Name == Module.ow<string>(227939147u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Slot = B0; B0 = -1; }
                        break;

                    case 1816677931U:
                        if (Name == Module.ov<string>(2431472481u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Index = B0; B0 = -1; }
                        break;

                    case 1316470948U:
                        if (Name == Module.ow<string>(1984640371u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Capacity = B0; B0 = -1; }
                        break;

                    case 1792066623U:
                        if (Name == Module.os<string>(3253447002u)) { Int32.TryParse(Value.ToString(), out B0); Ng.Version = B0; B0 = -1; }
                        break;
                }
            }
            if (!ServerHost.ListenerRegistry.ContainsKey(Ng.DisplayName)) { ServerHost.ListenerRegistry.TryAdd(Ng.DisplayName, new List<Account>()); }
            if (ServerHost.ListenerRegistry.ContainsKey(Ng.DisplayName)) { ServerHost.ListenerRegistry[Ng.DisplayName].Add(Ng); }
        }
        RcNext = (DbDiagnostics.SqliteResultCode)Rc;
        if (RcNext == DbDiagnostics.SqliteResultCode.DONE) { NativeDatabase.FinalizeStatement(pStmt); }
        else if (RcNext > DbDiagnostics.SqliteResultCode.Ok && RcNext < DbDiagnostics.SqliteResultCode.ROW) { Err = NativeDatabase.GetErrorMessage(db); if (pStmt.ErrorMessage != null) { Err += ":" + pStmt.ErrorMessage; } ServerHost.WriteLog(Err); NativeDatabase.FinalizeStatement(pStmt); NativeDatabase.CloseDatabase(db); return false; }
        NativeDatabase.CloseDatabase(db); return true;
    }
    #endregion
    #endregion

    #region command 
    public static bool ParseCommand(ref ServerRequest Request)
    {
        string Cmd = Request.Payload.Trim();
        if (Cmd.EndsWith(Module.os<string>(1569896925u))) { Cmd = Cmd.Substring(0, Cmd.Length - 1); }
        string[] Separators = { Module.ot<string>(2561264788u) };
        string[] Parts = Cmd.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        if (Parts.Length > 2 && Parts[0] != null && Parts[0].Trim().Equals(Module.os<string>(2837279758u), StringComparison.OrdinalIgnoreCase) && CommandKinds.Contains(Parts[1].ToLowerInvariant()))
        {
            string Kind = Parts[1].Trim().ToLowerInvariant();
            if (Kind == Module.ov<string>(1048950986u))
            {
                if (Parts[2].Trim().Length > 1 && Parts[2].Trim().Length < 41 && NativeDatabase.IsValidFolderName(Parts[2].Trim()))
                {
                    string Ret = CreateDatabase(Parts[2]);
                    if (Ret != null) { Request.Label = Ret; }
                    return true;
                }
                Request.Label = Module.ow<string>(3741341595u);
                return true;
            }
            else if (Kind == Module.ot<string>(3469023628u))
            {
                if (Parts.Length != 5 || string.IsNullOrWhiteSpace(Parts[3]) || Parts[3].Trim().ToLowerInvariant() != Module.ot<string>(4253765036u))
                { Request.Label = Module.ou<string>(330534569u); return true; }
                if (string.IsNullOrWhiteSpace(Parts[2]) || string.IsNullOrWhiteSpace(Parts[4]) || Parts[2].Trim().Length < 2 || Parts[4].Trim().Length < 2 || Parts[2].Trim().Length > 40 || Parts[4].Trim().Length > 40 || !NativeDatabase.IsValidFolderName(Parts[2]))
                { Request.Label = Module.ow<string>(1739036593u); return true; }
                if (!PatternExists(Parts[4].Trim()))
                { Request.Label = string.Format(Module.ot<string>(150270474u), Parts[4]); return true; }
                if (Parts[2].Trim().Length > 1 && Parts[2].Trim().Length < 41 && NativeDatabase.IsValidFolderName(Parts[2].Trim()))
                {
                    string Ret = CreateEntity(Parts[2].Trim(), Parts[4].Trim());
                    if (Ret != null) { Request.Label = Ret; }
                    return true;
                }
                Request.Label = Module.ov<string>(4162734381u);
                return true;
            }
            else if (Kind == Module.os<string>(1440626564u))
            {
                if (Parts.Length != 6 || string.IsNullOrWhiteSpace(Parts[3]) || string.IsNullOrWhiteSpace(Parts[4]) || Parts[3].Trim().ToLowerInvariant() != Module.ot<string>(620740390u) || Parts[4].Trim().ToLowerInvariant() != Module.ov<string>(2027708741u))
                { Request.Label = Module.ov<string>(3245722390u); return true; }
                if (string.IsNullOrWhiteSpace(Parts[2]) || string.IsNullOrWhiteSpace(Parts[3]) || string.IsNullOrWhiteSpace(Parts[4]) || string.IsNullOrWhiteSpace(Parts[5]) || Parts[2].Trim().Length < 2 || Parts[5].Trim().Length < 2 || Parts[2].Trim().Length > 40 || Parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(Parts[2]))
                { Request.Label = Module.ou<string>(2056298698u); return true; }
                string Ret = CreateEntityRecord(Parts[2].Trim(), Parts[5].Trim());
                if (Ret != null) { Request.Label = Ret; }
                return true;
            }
            return true;
        }
        if (Parts.Length == 6 && Parts[0] != null && Parts[0].Trim().Equals(Module.ot<string>(4047300455u), StringComparison.OrdinalIgnoreCase) && Parts[1] != null && Parts[1].Trim().Equals(Module.os<string>(1440626564u), StringComparison.OrdinalIgnoreCase))
        {
            if (Parts.Length != 6 || string.IsNullOrWhiteSpace(Parts[3]) || string.IsNullOrWhiteSpace(Parts[4]) || Parts[3].Trim().ToLowerInvariant() != Module.ot<string>(620740390u) || Parts[4].Trim().ToLowerInvariant() != Module.ow<string>(1619333523u))
            { Request.Label = Module.ou<string>(1983166113u); return true; }
            if (string.IsNullOrWhiteSpace(Parts[2]) || string.IsNullOrWhiteSpace(Parts[3]) || string.IsNullOrWhiteSpace(Parts[4]) || string.IsNullOrWhiteSpace(Parts[5]) || Parts[2].Trim().Length < 2 || Parts[5].Trim().Length < 2 || Parts[2].Trim().Length > 40 || Parts[5].Trim().Length > 1024 || !NativeDatabase.IsValidFolderName(Parts[2]))
            { Request.Label = Module.ow<string>(1808725134u); return true; }
            string Ret = EditEntityComment(Parts[2].Trim(), Parts[5].Trim());
            if (Ret != null) { Request.Label = Ret; }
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
        if (ServerHost.ServiceRegistry.ContainsKey(pattern)) { return true; }
        return false;
    }

    private static bool EntityExists(string entity, string pattern)
    {
        if (ServerHost.ServiceRegistry.ContainsKey(entity))
        {
            if (ServerHost.ServiceRegistry[entity].Label.Equals(pattern, StringComparison.OrdinalIgnoreCase)) { return true; }
            if (ServerHost.SubscriberRegistry.ContainsKey(entity))
            {
                foreach (ExtractTarget cNe in ServerHost.SubscriberRegistry[entity])
                {
                    if (cNe.Name.Equals(pattern, StringComparison.OrdinalIgnoreCase)) { return true; }
                }
                return false;
            }
            else { return false; }
        }
        else { return false; }
    }

    private static bool TaskExists(string entity)
    {
        if (ServerHost.ProviderRegistry.ContainsKey(entity.Trim())) { return true; }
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
        catch (Exception e2) { return e2.Message; }
        string sql = "ATTACH DATABASE \"" + pattern + "\" AS head; ATTACH DATABASE \"" + dataPath + "\\" + pattern + ".sqlite\" AS data;";
        sql += "VACUUM head; VACUUM data; VACUUM;";

        sql += "SELECT head.filePrivLoad(\"" + Settings.BackupDirectory + "\\\", \"" + Settings.CertificatePath + "\""; sql += ");";
        string ret = RunCommand(sql);
        if (ret != null) { return ret; }
        LoadPages(); return null;
    }

    private static string CreateEntity(string Entity, string Pattern)
    {
        if (!PatternExists(Pattern)) { return string.Format("ERROR: pattern '{0}' not found!", Pattern); }
        else if (EntityExists(Pattern, Entity)) { return string.Format("ERROR: entity '{0}' already exist in pattern '{1}'!!", Entity, Pattern); }

        string dataPath = Path.Combine(ServerHost.ServiceRegistry[Pattern].SourceFolder, Entity + @".sqlite");
        try { if (!Directory.Exists(ServerHost.ServiceRegistry[Pattern].SourceFolder)) return "ERROR: pattern Path: " + ServerHost.ServiceRegistry[Pattern].SourceFolder; }
        catch (Exception e) { return e.Message; }
        try { if (File.Exists(dataPath)) { return string.Format("ERROR: data file for entity '{0}' already exist!", dataPath); } }
        catch (Exception e2) { return e2.Message; }
        string ret = RunCommand(string.Concat(Module.ot<string>(410969174u) + Pattern + Module.ow<string>(1250927856u) + Entity + Module.ow<string>(3536311414u) + dataPath + Module.os<string>(39304859u), Module.os<string>(831347255u)));
        if (ret != null) { return ret; }
        LoadItems(); return null;
    }

    private static string CreateEntityRecord(string xEntity, string Comment)
    {
        if (TaskExists(xEntity)) { return string.Format("ERROR: entity '{0}' already exist!", xEntity); }
        Comment = ServerHost.ComputeSha256Hex(Comment);
        string ret = RunCommand(@"SELECT head.createEntity('" + xEntity.Trim() + @"','" + Comment + @"');");
        if (ret != null) { return ret; }
        LoadEntries(); return null;
    }

    private static string EditEntityComment(string xEntity, string Comment)
    {
        if (!TaskExists(xEntity)) { return string.Format("ERROR: entity '{0}' not exist!", xEntity); }
        Comment = ServerHost.ComputeSha256Hex(Comment);
        string ret = RunCommand("SELECT editEntityComment('" + Comment + "','" + xEntity + "');");
        if (ret != null) { return ret; }
        LoadEntries(); return null;
    }

    private static string BuildAttachSql()
    {
        string Folder = "";
        string FileName = "";
        try { Folder = Path.GetDirectoryName(Settings.CacheDirectory); }
        catch { Folder = ""; }
        try { FileName = Path.GetFileName(Settings.CacheDirectory); }
        catch { FileName = ""; }
        return Module.os<string>(1584983433u) + Folder + Module.os<string>(3875697043u) + FileName + Module.os<string>(1399598592u);
    }

    #endregion
    #endregion
    #endregion


}

// Part of the SQL Server stand-in: the tables, the view and the stored procedures that the library calls,
// kept in an in-memory SQLite database. Values go in as SQLite parameters; the SQL fragments that the
// callers hand in (@Fields, @TableName, @Where, @OrderBy, @TableValue, @OrderKey ...) are SQL by contract.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	//一个结果集
	public class Table
	{
		/// <summary>
		/// The database lives only in memory on this one connection, so every table starts empty at
		/// each start and is gone when the process ends, unlike SQL Server, which keeps its tables
		/// on disk.
		/// </summary>
		public string[] Columns;
		public bool[] IsInteger;
		public List<object[]> Rows = new List<object[]>();
	}

	public class ProcedureException : Exception
	{
		public int Number;
		public ProcedureException(string message, int number) : base(message) { Number = number; }
	}

	//一次存储过程调用：参数、结果集、返回状态
	public class Call
	{
		public string Procedure;
		public Dictionary<string, Parameter> Parameters = new Dictionary<string, Parameter>(StringComparer.OrdinalIgnoreCase);
		public List<Table> Results = new List<Table>();
		public int ReturnStatus;

		public object Arg(string Name)
		{
			Parameter Param;
			if (!Parameters.TryGetValue(Name, out Param))
				throw new ProcedureException("Procedure or function '" + Procedure + "' expects parameter '" + Name + "', which was not supplied.", 201);
			return Param.Value;
		}

		public string Text(string Name)
		{
			return (string)Convert.ChangeType(Arg(Name), typeof(string));
		}
	}

	public class Procedures
	{
		private static readonly string[] BaseInfo = { "NickName", "UserName", "Sex", "UserPhone", "UserMail", "QQ", "HomePage", "Address", "PostCode" };
		private readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
		private readonly Dictionary<string, Action<Call>> All;

		public Procedures()
		{
			Db.Open();
			// COLLATE NOCASE folds case only for ASCII letters, whereas a SQL Server
			// case-insensitive collation such as Chinese_PRC_CI_AS also folds the case of other
			// letters.
			Execute(@"CREATE TABLE UserAccount (UserID INTEGER PRIMARY KEY AUTOINCREMENT, UserAccount TEXT COLLATE NOCASE, UserPwd TEXT COLLATE NOCASE);
				CREATE TABLE UserBaseInfo (UserID INTEGER PRIMARY KEY, NickName TEXT COLLATE NOCASE, UserName TEXT COLLATE NOCASE, Sex TEXT COLLATE NOCASE, UserPhone TEXT COLLATE NOCASE,
					UserMail TEXT COLLATE NOCASE, QQ TEXT COLLATE NOCASE, HomePage TEXT COLLATE NOCASE, Address TEXT COLLATE NOCASE, PostCode TEXT COLLATE NOCASE);
				CREATE VIEW VIEW_UserBaseInfo AS SELECT a.UserID AS UserID, a.UserAccount AS UserAccount, " + string.Join(", ", BaseInfo.Select(Field => "b." + Field + " AS " + Field)) + @"
					FROM UserAccount a LEFT JOIN UserBaseInfo b ON a.UserID = b.UserID;");
			All = new Dictionary<string, Action<Call>>(StringComparer.OrdinalIgnoreCase)
			{
				["St_Get_Record"] = GetRecord,
				["St_Get_Record_Count"] = c => c.Results.Add(Query("SELECT COUNT(" + c.Text("@IDField") + ") FROM " + c.Text("@TableName") + Clause(" WHERE ", c.Text("@Where")))),
				["St_Update_Record"] = c => Execute("UPDATE " + c.Text("@Table") + " SET " + c.Text("@EditField") + " = $1 WHERE " + c.Text("@IDField") + " = $2", c.Arg("@UpdateValue"), c.Arg("@IDValue")),
				["St_Update_Record_Batch"] = c => Execute("UPDATE " + c.Text("@Table") + " SET " + c.Text("@EditField") + " = $1" + Clause(" WHERE ", c.Text("@Where")), c.Arg("@UpdateValue")),
				["St_UserAccount_Insert"] = c => c.ReturnStatus = InsertAccount(c),
				["St_UserBaseInfo_Insert"] = c => SaveBaseInfo(c, "INSERT", c.Arg("@UserID")),
				["St_UserBaseInfo_Edit"] = c => Execute("UPDATE UserBaseInfo SET " + string.Join(", ", BaseInfo.Select((Field, i) => Field + " = $" + (i + 2))) + " WHERE UserID = $1",
					BaseInfoValues(c, c.Arg("@UserID"))),
				["XPage"] = XPage,
				["St_GlobalUser_CreateUpdateDelete"] = GlobalUser,
			};
		}

		public Call Run(string Name, List<Parameter> Parameters)
		{
			Action<Call> Procedure;
			if (!All.TryGetValue(Name, out Procedure))
				throw new ProcedureException("Could not find stored procedure '" + Name + "'.", 2812);
			Call Call = new Call { Procedure = Name };
			foreach (Parameter Param in Parameters)
				Call.Parameters[Param.Name] = Param;
			// The single lock runs one procedure at a time across all sessions, unlike SQL Server,
			// which runs calls from different connections concurrently.
			lock (Db)
				Procedure(Call);
			return Call;
		}

		//SELECT @Fields FROM @TableName [WHERE @Where] [ORDER BY @OrderBy]，@Size 为 '0' 时返回全部记录
		private void GetRecord(Call c)
		{
			string Sql = "SELECT " + c.Text("@Fields") + " FROM " + c.Text("@TableName") + Clause(" WHERE ", c.Text("@Where")) + Clause(" ORDER BY ", c.Text("@OrderBy"));
			string Size = c.Text("@Size");
			c.Results.Add(Size == "0" ? Query(Sql) : Query(Sql + " LIMIT $1", Convert.ToInt32(Size)));
		}

		//返回新用户的 UserID；账号已存在时返回 0
		private int InsertAccount(Call c)
		{
			if (Convert.ToInt64(Scalar("SELECT COUNT(*) FROM UserAccount WHERE UserAccount = $1", c.Arg("@UserAccount"))) > 0)
				return 0;
			Execute("INSERT INTO UserAccount (UserAccount, UserPwd) VALUES ($1, $2)", c.Arg("@UserAccount"), c.Arg("@UserPwd"));
			return Convert.ToInt32(Scalar("SELECT last_insert_rowid()"));
		}

		private void SaveBaseInfo(Call c, string Insert, object UserID)
		{
			Execute(Insert + " INTO UserBaseInfo (UserID, " + string.Join(", ", BaseInfo) + ") VALUES ($1, " + string.Join(", ", BaseInfo.Select((Field, i) => "$" + (i + 2))) + ")",
				BaseInfoValues(c, UserID));
		}

		//UserID 及各基本资料参数的值，依次对应 $1、$2 ...
		private static object[] BaseInfoValues(Call c, object UserID)
		{
			return new[] { UserID }.Concat(BaseInfo.Select(Field => c.Arg("@" + Field))).ToArray();
		}

		//第 @PageNumber 页（从 1 开始），每页 @PageSize 条；返回状态为全部记录数
		private void XPage(Call c)
		{
			string From = " FROM " + c.Text("@TableValue");
			int PageSize = Convert.ToInt32(c.Arg("@PageSize"));
			c.Results.Add(Query("SELECT " + c.Text("@Fields") + From + " ORDER BY " + c.Text("@OrderKey") + " LIMIT $1 OFFSET $2", PageSize, (Convert.ToInt32(c.Arg("@PageNumber")) - 1) * PageSize));
			c.ReturnStatus = Convert.ToInt32(Scalar("SELECT COUNT(*)" + From));
		}

		//@Action：1 注册，2 修改，3 删除；选出 1（完成）或 0，@ReturnID 为用户ID，未完成时为 '0'
		private void GlobalUser(Call c)
		{
			int Action = Convert.ToInt32(c.Arg("@Action"));
			object UserID = c.Arg("@UserID");
			bool Done = false;
			if (Action == 1)
			{
				UserID = InsertAccount(c);
				Done = (int)UserID > 0;
				if (Done)
					SaveBaseInfo(c, "INSERT", UserID);
			}
			else if (Action == 2 && Execute("UPDATE UserAccount SET UserAccount = $1, UserPwd = $2 WHERE UserID = $3", c.Arg("@UserAccount"), c.Arg("@UserPwd"), UserID) > 0)
			{
				SaveBaseInfo(c, "INSERT OR REPLACE", UserID);
				Done = true;
			}
			else if (Action == 3 && Execute("DELETE FROM UserAccount WHERE UserID = $1", UserID) > 0)
			{
				Execute("DELETE FROM UserBaseInfo WHERE UserID = $1", UserID);
				Done = true;
			}
			c.Results.Add(Query("SELECT $1", Done ? 1 : 0));
			c.Parameters["@ReturnID"].Value = Done ? UserID.ToString() : "0";
		}

		private static string Clause(string Keyword, string Fragment)
		{
			return string.IsNullOrEmpty(Fragment) ? "" : Keyword + Fragment;
		}

		private SqliteCommand Command(string Sql, object[] Values)
		{
			SqliteCommand Cmd = Db.CreateCommand();
			Cmd.CommandText = Sql;
			for (int i = 0; i < Values.Length; i++)
				Cmd.Parameters.AddWithValue("$" + (i + 1), Values[i] ?? DBNull.Value);
			return Cmd;
		}

		private int Execute(string Sql, params object[] Values)
		{
			using (SqliteCommand Cmd = Command(Sql, Values))
				return Cmd.ExecuteNonQuery();
		}

		private object Scalar(string Sql, params object[] Values)
		{
			using (SqliteCommand Cmd = Command(Sql, Values))
				return Cmd.ExecuteScalar();
		}

		//整数列：声明为 INTEGER，或各行的值都是整数
		private Table Query(string Sql, params object[] Values)
		{
			Table Result = new Table();
			using (SqliteCommand Cmd = Command(Sql, Values))
			using (SqliteDataReader Reader = Cmd.ExecuteReader())
			{
				Result.Columns = Enumerable.Range(0, Reader.FieldCount).Select(Reader.GetName).ToArray();
				Result.IsInteger = Enumerable.Range(0, Reader.FieldCount).Select(i => Reader.GetDataTypeName(i) == "INTEGER").ToArray();
				while (Reader.Read())
				{
					object[] Row = new object[Reader.FieldCount];
					Reader.GetValues(Row);
					Result.Rows.Add(Row);
				}
			}
			for (int i = 0; i < Result.Columns.Length; i++)
				Result.IsInteger[i] |= Result.Rows.All(Row => Row[i] is long || Row[i] is DBNull) && Result.Rows.Any(Row => Row[i] is long);
			return Result;
		}
	}
}

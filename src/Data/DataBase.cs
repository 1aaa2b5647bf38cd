/*
 * Runs stored procedures or SQL text against the database named by SystemParameter.SQLConnStr,
 * using one SqlConnection, SqlCommand, DataSet and SqlDataAdapter held per instance. Most public
 * methods open the shared connection, reset the shared command's text, type and parameters,
 * execute it, and close the connection in a finally block, so each call overwrites the command and
 * data set left by the one before. The RunProc overloads without an out argument rebuild myCommand
 * through SetmyCommand and read the procedure's RETURN code from an added ReturnValue parameter.
 * RunProc_ReturnTable builds a separate command through CreateCommand and ends by calling
 * CloseDataBase. MakeParameter and its two wrappers build the SqlParameter arrays that callers
 * pass in.
 */
using System.Data;
using System.Data.SqlClient;

namespace velsavio.UserCenter.Data
{
	public class DataBase
	{
		/// <summary>
		/// Read once from SystemParameter when the class is first used and shared by every
		/// instance.
		/// </summary>
		private static string connStr = SystemParameter.SQLConnStr ;
		private SqlConnection myConn ;
		/// <summary>
		/// Created from myConn in the constructor, so it runs on that connection; SetmyCommand
		/// replaces it with a new command on the same connection.
		/// </summary>
		private SqlCommand myCommand ;
		/// <summary>
		/// getTable and getTableSet return Tables[0] of this set, so the next fill on the same
		/// instance clears the rows of a table returned earlier.
		/// </summary>
		private DataSet myDs ;
		private SqlDataAdapter myDa ;

		public DataBase()
		{
			myConn = new System.Data.SqlClient.SqlConnection ( connStr ) ;
			myCommand = myConn.CreateCommand ();
			myDs = new System.Data.DataSet() ;
			myDa = new System.Data.SqlClient.SqlDataAdapter() ;
		}

		/// <summary>
		/// Recreates the connection only when the field is null and opens it only when its state is
		/// Closed, so calling it on an open connection does nothing; CreateCommand is its only
		/// caller.
		/// </summary>
		private void OpenDataBase ()
		{
			if	(	myConn == null )
			{
				myConn = new System.Data.SqlClient.SqlConnection ( connStr ) ;
			}
			if	( myConn.State == ConnectionState.Closed )
			{
				myConn.Open () ;
			}
		}
		/// <summary>
		/// Releases the connection, data set and adapter; the data set and adapter fields are set
		/// to null, so a second call skips them.
		/// </summary>
		public void CloseDataBase ()
		{
			if	(	myConn != null )
			{
				myConn.Dispose();
				myConn.Close() ;
			}
			
			if	(	myDs != null )
			{
				myDs.Dispose();
				myDs = null ;
			}
			if ( myDa != null )
			{
				myDa.Dispose();
				myDa = null;
			}
		}
		#region Dataset
		/// <summary>
		/// Fills myDs from a command with no parameters; the DataSet stays readable after the
		/// connection closes, which is why Tables[0] is read after the finally block.
		/// </summary>
		public DataTable getTable(string spName,CommandType type)
		{
			// The connection is opened before the try, so a failure to open is not covered by the
			// finally.
			myConn.Open();

			// Clear empties every table already in myDs, including any table an earlier call on
			// this instance returned.
			myDs.Clear() ;

			try 
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				// Drops parameters left by a previous call so they are not sent again.
				myCommand.Parameters.Clear();

				myDa.SelectCommand = myCommand;
				myDa.Fill(myDs);
			}
			finally
			{
				myConn.Close();
			}
			return myDs.Tables[0];
		}
		/// <summary>
		/// Like getTable, but adds the caller's parameters. A SqlParameter can belong to only one
		/// collection, and these stay in myCommand.Parameters until the next Clear, so adding the
		/// same objects to another command first throws ArgumentException.
		/// </summary>
		public DataTable getTableSet ( string spName , CommandType type , SqlParameter[] parameters )
		{
			myConn.Open();

			myDs.Clear() ;

			try 
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();
				foreach	( SqlParameter param in parameters )
					myCommand.Parameters.Add ( param ) ;

				myDa.SelectCommand = myCommand;
				myDa.Fill ( myDs ) ;
			}
			finally
			{
				myConn.Close();
			}
			return myDs.Tables[0];
		}
		public DataTable getTableSet ( string spName , CommandType type )
		{
			myConn.Open();

			myDs.Clear() ;

			try 
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();

				myDa.SelectCommand = myCommand;
				myDa.Fill ( myDs ) ;
			}
			finally
			{
				myConn.Close();
			}
			return myDs.Tables[0];
		}
		#endregion

		#region int
		/// <summary>
		/// ExecuteScalar returns the first column of the first row, and the cast needs a boxed int
		/// there: COUNT(*) works, while no rows (null), DBNull or a bigint value throw.
		/// </summary>
		public int getInt(string spName,CommandType type,SqlParameter[] parameters)
		{
			myConn.Open();

			int result;

			try 
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();
				foreach ( SqlParameter param in parameters ) 
					myCommand.Parameters.Add( param ) ;
				result = (int)myCommand.ExecuteScalar();
			}
			finally
			{
				myConn.Close();
			}
			return result;
		}
		public int getInt(string spName,CommandType type)
		{
			myConn.Open();

			int result;

			try 
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();

				result = (int)myCommand.ExecuteScalar();
			}
			finally
			{
				myConn.Close();
			}
			return result;
		}
		#endregion

		#region void
		
		/// <summary>
		/// Runs the command with the caller's parameters and discards the affected-row count.
		/// </summary>
		public void execTable( string spName , CommandType type , SqlParameter[] parameters )
		{
			myConn.Open () ;
			try
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();
				foreach ( SqlParameter param in parameters ) 
					myCommand.Parameters.Add( param ) ;

				myCommand.ExecuteNonQuery();
			}
			finally
			{
				myConn.Close();
			}
		}
		#endregion

		#region int
		//execTableNum returns the number of affected rows (0 if no rows affected)
		public int execTableNum ( string spName , CommandType type , SqlParameter[] parameters )
		{
			myConn.Open();

			int i = 0;

			try
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();
				foreach ( SqlParameter param in parameters ) 
					myCommand.Parameters.Add( param ) ;

				// ExecuteNonQuery returns the rows affected by INSERT, UPDATE and DELETE, and -1
				// for other statements or when the procedure sets NOCOUNT on.
				i = myCommand.ExecuteNonQuery();
			}
			finally
			{
				myConn.Close();
			}
			return i;
		}
		public int execTableNum ( string sql , CommandType type )
		{
			myConn.Open();

			int i = 0;

			try
			{
				myCommand.CommandText = sql;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();

				i = myCommand.ExecuteNonQuery();
			}
			finally
			{
				myConn.Close();
			}
			return i;
		}
		/// <summary>
		/// Unlike the other overloads it leaves myCommand.Parameters as they are, so parameters
		/// added by an earlier call on this instance go out with this command.
		/// </summary>
		public void execTable( string sql , CommandType type)
		{
			myConn.Open () ;
			try
			{
				myCommand.CommandText = sql;
				myCommand.CommandType = type;
				myCommand.ExecuteNonQuery();
			}
			finally
			{
				myConn.Close();
			}
		}

		#endregion

		#region bool
		/// <summary>
		/// True when the command returns at least one row; only the first row is read.
		/// </summary>
		public bool execCheck(string spName,CommandType type,SqlParameter[] parameters)
		{
			bool result = false;
			myConn.Open();

			try
			{
				myCommand.CommandText = spName;
				myCommand.CommandType = type;
				myCommand.Parameters.Clear();

				foreach ( SqlParameter param in parameters ) 
					myCommand.Parameters.Add( param ) ;

				SqlDataReader dr ;
				dr = myCommand.ExecuteReader ( );

				if ( dr.Read ( ) )	result = true ;
				else				result = false ;
			}
			finally
			{
				myConn.Close();
			}
			return result;
		}
		#endregion

		//Return Int
		public int RunProc ( string SpName )
		{
			// Runs SpName as a stored procedure whose only parameter is the ReturnValue one added
			// by SetmyCommand, and returns the procedure's RETURN code.
			myConn.Open ();

			try
			{
				SetmyCommand ( SpName , new SqlParameter[0] ) ;
				myCommand.ExecuteNonQuery () ;
			}
			finally
			{
				myConn.Close () ;
			}

			// Read after the connection closes; ExecuteNonQuery has completed by then, so the
			// return parameter already holds its value.
			return (int)myCommand.Parameters["ReturnValue"].Value;
		}
		public int RunProc ( string SpName , SqlParameter[] parameters )
		{
			myConn.Open();

			try
			{
				SetmyCommand ( SpName , parameters ) ;
				myCommand.ExecuteNonQuery();
			}
			finally
				{
				myConn.Close();
			}

			return (int)myCommand.Parameters["ReturnValue"].Value;
		}

		public int RunProc(string spName,SqlParameter[] parameters ,out string ReturnID)
		{
			myConn.Open();
			int returnValue ;
			try
			{
				myCommand.CommandText = spName ;
				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Clear();
				foreach ( SqlParameter param in parameters )
					myCommand.Parameters.Add ( param ) ;
				returnValue = (int)myCommand.ExecuteScalar () ;
			}
			finally
			{
				myConn.Close();
			}
			// If the output value is DBNull, ToString gives an empty string.
			ReturnID = myCommand.Parameters["@ReturnID"].Value.ToString () ;
			return returnValue ;
		}

		/// <summary>
		/// Fills a fresh data set from a new command and returns its first table plus the RETURN
		/// code. The finally calls CloseDataBase, so afterwards myDs and myDa are null and myConn
		/// is disposed, and the other methods of this instance can no longer run.
		/// </summary>
		public DataTable RunProc_ReturnTable ( string spName , SqlParameter[] parameters , out int returnValue )
		{
			SqlCommand command = CreateCommand ( spName , parameters ) ;

			try
			{
				// A new DataSet replaces the shared one, so Tables[0] is this procedure's first
				// result set.
				myDs = new System.Data.DataSet () ;
				myDa = new System.Data.SqlClient.SqlDataAdapter () ;
				myDa.SelectCommand = command ;
				myDa.Fill ( myDs ) ;

				DataTable dt = myDs.Tables[0] ;

				// Fill has read and closed the result reader by now, so the return parameter holds
				// the procedure's RETURN value.
				returnValue = (int)command.Parameters["ReturnValue"].Value;

				return dt ;
			}
			finally
			{
				CloseDataBase () ;
			}
		}
		
		/// <summary>
		/// Replaces myCommand rather than clearing it, then appends a ReturnValue parameter of type
		/// Int, size 4, whose direction makes it receive the procedure's RETURN code.
		/// </summary>
		private void SetmyCommand ( string SpName , SqlParameter[] parameters )
		{
			myCommand = new SqlCommand ( SpName , myConn ) ;
			myCommand.CommandType = CommandType.StoredProcedure ;

			foreach ( SqlParameter parameter in parameters )
			{
				myCommand.Parameters.Add ( parameter ) ;
			}

			myCommand.Parameters.Add ( new SqlParameter ( "ReturnValue" , SqlDbType.Int , 4 , ParameterDirection.ReturnValue , false , 0 , 0,string.Empty , DataRowVersion.Default , null ) ) ;
		}
		public SqlParameter MakeParameter(string ParameterName, SqlDbType DbType,int Size,ParameterDirection Direction,object Value)
		{
			SqlParameter param ;
			if (Size > 0)
				param = new SqlParameter ( ParameterName , DbType , Size);
			else
				param = new SqlParameter ( ParameterName , DbType );

			param.Direction = Direction ;
			// An Output parameter with a null value is left without a Value; every other
			// combination stores the value given.
			if ( ! ( Direction == ParameterDirection.Output && Value == null ) )
				param.Value = Value;

			return param;
		}
		public SqlParameter MakeInParameter(string ParameterName, SqlDbType DbType,int Size,object Value)
		{
			return MakeParameter(ParameterName,DbType,Size,ParameterDirection.Input,Value);
		}
		public SqlParameter MakeOutParameter(string ParameterName, SqlDbType DbType,int Size)
		{
			return MakeParameter(ParameterName,DbType, Size ,ParameterDirection.Output , null);
		}


		/// <summary>
		/// Opens the connection through OpenDataBase, accepts a null parameter array, and always
		/// appends the ReturnValue parameter that RunProc_ReturnTable reads.
		/// </summary>
		private SqlCommand CreateCommand ( string ProcName , SqlParameter[] prams )
		{
			OpenDataBase () ;

			SqlCommand command = new SqlCommand ( ProcName,myConn ) ;
			command.CommandType=CommandType.StoredProcedure;

			if (null != prams)
			{
				foreach (SqlParameter parameter in prams)
					command.Parameters.Add(parameter);
			}
			command.Parameters.Add( new SqlParameter ("ReturnValue", SqlDbType.Int,4,ParameterDirection.ReturnValue ,	false,0,0,string.Empty,DataRowVersion.Default,null ) );

			return command;
		}


	}
}

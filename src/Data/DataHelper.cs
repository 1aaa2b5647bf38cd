/*
 * Runs a fixed set of generic stored procedures that take table names, field lists and where and
 * order-by text as strings, building the parameters with a new DataBase for each call. The
 * GetRecord overloads all call St_Get_Record and supply defaults where an argument is missing:
 * Fields "*", and an empty Where or OrderBy. GetFieldValues reads a single value through
 * GetRecord. Each DataBase is used for one call; getTableSet and getInt close the connection
 * themselves.
 */
using System.Data;
using System.Data.SqlClient;

namespace velsavio.UserCenter.Data
{
	public class DataHelper
	{
		/// <summary>
		/// True when the count procedure's scalar is above 0; getInt casts that scalar, so it must
		/// come back as an int.
		/// </summary>
		public bool IsRecordExists(string IDField,string TableName,string Where)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@IDField",SqlDbType.VarChar,100,IDField),
					DB.MakeInParameter("@TableName",SqlDbType.VarChar,100,TableName),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,Where)
				};

			return DB.getInt ( "St_Get_Record_Count" , CommandType.StoredProcedure , parms ) > 0 ;
		}
		/// <summary>
		/// Uses Field as the field list, with Size "0" as the two-argument GetRecord does, and
		/// returns the first column of the first row; with no rows, or a DBNull value, the result
		/// is an empty string.
		/// </summary>
		public string GetFieldValues(string Field,string TableName,string Where)
		{
			DataTable dt = GetRecord ( Field , "0" , TableName , Where , "" ) ;
			if ( dt.Rows.Count > 0 )	return dt.Rows[0][0].ToString ();
			else						return string.Empty ;
		}
		public DataTable GetSpRecrod(string SpName)
		{
			DataBase DataBaseSql = new DataBase();
			return DataBaseSql.getTable (  SpName , CommandType.StoredProcedure ) ;
		}
		/// <summary>
		/// Values longer than a parameter's Size are cut to that size when sent; for example, a
		/// Where of 1200 characters goes out as its first 1000.
		/// </summary>
		public DataTable GetRecord(string Fields,string Size,string TableName,string Where,string OrderBy)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,200,Fields),
					DB.MakeInParameter("@Size",SqlDbType.VarChar,10,Size),
					DB.MakeInParameter("@TableName",SqlDbType.VarChar,100,TableName),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,Where),
					DB.MakeInParameter("@OrderBy",SqlDbType.VarChar,100,OrderBy)
				};

			return DB.getTableSet ( "St_Get_Record" , CommandType.StoredProcedure , parms ) ;
		}
		public DataTable GetRecord(string Size,string TableName,string Where,string OrderBy)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,200,"*"),
					DB.MakeInParameter("@Size",SqlDbType.VarChar,10,Size),
					DB.MakeInParameter("@TableName",SqlDbType.VarChar,100,TableName),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,Where),
					DB.MakeInParameter("@OrderBy",SqlDbType.VarChar,100,OrderBy)
				};

			return DB.getTableSet ( "St_Get_Record" , CommandType.StoredProcedure , parms ) ;
		}
		public DataTable GetRecord(string Size,string TableName,string OrderBy)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,200,"*"),
					DB.MakeInParameter("@Size",SqlDbType.VarChar,10,Size),
					DB.MakeInParameter("@TableName",SqlDbType.VarChar,100,TableName),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,""),
					DB.MakeInParameter("@OrderBy",SqlDbType.VarChar,100,OrderBy)
				};

			return DB.getTableSet ( "St_Get_Record" , CommandType.StoredProcedure , parms ) ;
		}
		public DataTable GetRecord(string TableName,string Where)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,200,"*"),
					DB.MakeInParameter("@Size",SqlDbType.VarChar,10,"0"),
					DB.MakeInParameter("@TableName",SqlDbType.VarChar,100,TableName),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,Where),
					DB.MakeInParameter("@OrderBy",SqlDbType.VarChar,100,"")
				};

			return DB.getTableSet ( "St_Get_Record" , CommandType.StoredProcedure , parms ) ;
		}
		public DataTable GetRecord(string Where)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,200,"*"),
					DB.MakeInParameter("@Size",SqlDbType.VarChar,10,"0"),
					DB.MakeInParameter("@Where",SqlDbType.VarChar,1000,Where),
					DB.MakeInParameter("@OrderBy",SqlDbType.VarChar,100,"")
				};

			return DB.getTableSet ( "St_Get_Record" , CommandType.StoredProcedure , parms ) ;
		}
		/// <summary>
		/// Goes through RunProc, which adds the ReturnValue parameter; the RETURN code it gets is
		/// discarded.
		/// </summary>
		public void UpdateRecordValue(string TableName,string IDFieldName,string IDValue,string EditField,string UpdateValue)
		{
			DataBase DB = new DataBase();

			SqlParameter[] parms = 
				{
					DB.MakeInParameter ( "@Table" , SqlDbType.VarChar , 100 , TableName ),
					DB.MakeInParameter ( "@IDField" , SqlDbType.VarChar , 100 , IDFieldName ),
					DB.MakeInParameter ( "@IDValue" , SqlDbType.VarChar , 100 , IDValue ),
					DB.MakeInParameter ( "@EditField" , SqlDbType.VarChar , 100 , EditField ),
					DB.MakeInParameter ( "@UpdateValue" , SqlDbType.VarChar , 5000 , UpdateValue )
				};
			DB.RunProc ( "St_Update_Record" , parms ) ;
		}
		/// <summary>
		/// Where is limited to 200 characters here, against 1000 in GetRecord.
		/// </summary>
		public void UpdateBatchRecordValue(string TableName,string EditField,string UpdateValue,string Where)
		{
			DataBase DB = new DataBase() ;

			SqlParameter[] parms =
				{
					DB.MakeInParameter ( "@Table" , SqlDbType.VarChar , 100 , TableName ),
					DB.MakeInParameter ( "@EditField" , SqlDbType.VarChar , 100 , EditField ),
					DB.MakeInParameter ( "@UpdateValue" , SqlDbType.VarChar , 5000 , UpdateValue ),
					DB.MakeInParameter ( "@Where" , SqlDbType.VarChar , 200 , Where ),
				};

			DB.execTable("St_Update_Record_Batch",CommandType.StoredProcedure,parms);
		}
	}
}

-- 用户中心数据库：src/Data 调用的表、视图及存储过程（SQL Server 2012 及以上）
-- sqlcmd -S 服务器 -d 数据库 -i UserCenter.sql

CREATE TABLE UserAccount (
	UserID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	UserAccount varchar(50) NOT NULL,
	UserPwd varchar(50) NOT NULL
)
GO

CREATE TABLE UserBaseInfo (
	UserID int NOT NULL PRIMARY KEY,
	NickName nvarchar(50) NULL,
	UserName nvarchar(20) NULL,
	Sex nvarchar(2) NULL,
	UserPhone nvarchar(50) NULL,
	UserMail nvarchar(100) NULL,
	QQ nvarchar(100) NULL,
	HomePage nvarchar(100) NULL,
	Address nvarchar(100) NULL,
	PostCode nvarchar(10) NULL
)
GO

CREATE VIEW VIEW_UserBaseInfo AS
	SELECT a.UserID, a.UserAccount, b.NickName, b.UserName, b.Sex, b.UserPhone, b.UserMail, b.QQ, b.HomePage, b.Address, b.PostCode
	FROM UserAccount a LEFT JOIN UserBaseInfo b ON a.UserID = b.UserID
GO

-- SELECT @Fields FROM @TableName [WHERE @Where] [ORDER BY @OrderBy]，@Size 为 '0' 时返回全部记录
CREATE PROCEDURE St_Get_Record
	@Fields varchar(200),
	@Size varchar(10),
	@TableName varchar(100),
	@Where varchar(1000) = NULL,
	@OrderBy varchar(100) = NULL
AS
	SET NOCOUNT ON
	DECLARE @Sql nvarchar(4000)
	SET @Sql = N'SELECT ' + CASE WHEN @Size = '0' THEN N'' ELSE N'TOP (@Size) ' END + @Fields + N' FROM ' + @TableName
	IF ISNULL(@Where, '') <> '' SET @Sql = @Sql + N' WHERE ' + @Where
	IF ISNULL(@OrderBy, '') <> '' SET @Sql = @Sql + N' ORDER BY ' + @OrderBy
	EXEC sp_executesql @Sql, N'@Size int', @Size
GO

CREATE PROCEDURE St_Get_Record_Count
	@IDField varchar(100),
	@TableName varchar(100),
	@Where varchar(1000) = NULL
AS
	SET NOCOUNT ON
	DECLARE @Sql nvarchar(4000)
	SET @Sql = N'SELECT COUNT(' + @IDField + N') FROM ' + @TableName
	IF ISNULL(@Where, '') <> '' SET @Sql = @Sql + N' WHERE ' + @Where
	EXEC sp_executesql @Sql
GO

CREATE PROCEDURE St_Update_Record
	@Table varchar(100),
	@IDField varchar(100),
	@IDValue varchar(100),
	@EditField varchar(100),
	@UpdateValue varchar(5000) = NULL
AS
	SET NOCOUNT ON
	DECLARE @Sql nvarchar(4000)
	SET @Sql = N'UPDATE ' + @Table + N' SET ' + @EditField + N' = @UpdateValue WHERE ' + @IDField + N' = @IDValue'
	EXEC sp_executesql @Sql, N'@UpdateValue varchar(5000), @IDValue varchar(100)', @UpdateValue, @IDValue
	RETURN 0
GO

CREATE PROCEDURE St_Update_Record_Batch
	@Table varchar(100),
	@EditField varchar(100),
	@UpdateValue varchar(5000) = NULL,
	@Where varchar(200) = NULL
AS
	SET NOCOUNT ON
	DECLARE @Sql nvarchar(4000)
	SET @Sql = N'UPDATE ' + @Table + N' SET ' + @EditField + N' = @UpdateValue'
	IF ISNULL(@Where, '') <> '' SET @Sql = @Sql + N' WHERE ' + @Where
	EXEC sp_executesql @Sql, N'@UpdateValue varchar(5000)', @UpdateValue
GO

-- 返回新用户的 UserID；账号已存在时返回 0
CREATE PROCEDURE St_UserAccount_Insert
	@UserAccount varchar(50),
	@UserPwd varchar(50)
AS
	SET NOCOUNT ON
	IF EXISTS (SELECT UserID FROM UserAccount WHERE UserAccount = @UserAccount)
		RETURN 0
	INSERT INTO UserAccount (UserAccount, UserPwd) VALUES (@UserAccount, @UserPwd)
	RETURN CAST(SCOPE_IDENTITY() AS int)
GO

CREATE PROCEDURE St_UserBaseInfo_Insert
	@UserID varchar(30),
	@NickName nvarchar(50) = NULL,
	@UserName nvarchar(20) = NULL,
	@Sex nvarchar(2) = NULL,
	@UserPhone nvarchar(50) = NULL,
	@UserMail nvarchar(100) = NULL,
	@QQ nvarchar(100) = NULL,
	@HomePage nvarchar(100) = NULL,
	@Address nvarchar(100) = NULL,
	@PostCode nvarchar(10) = NULL
AS
	SET NOCOUNT ON
	INSERT INTO UserBaseInfo (UserID, NickName, UserName, Sex, UserPhone, UserMail, QQ, HomePage, Address, PostCode)
	VALUES (@UserID, @NickName, @UserName, @Sex, @UserPhone, @UserMail, @QQ, @HomePage, @Address, @PostCode)
GO

CREATE PROCEDURE St_UserBaseInfo_Edit
	@UserID varchar(30),
	@NickName nvarchar(50) = NULL,
	@UserName nvarchar(20) = NULL,
	@Sex nvarchar(2) = NULL,
	@UserPhone nvarchar(50) = NULL,
	@UserMail nvarchar(100) = NULL,
	@QQ nvarchar(100) = NULL,
	@HomePage nvarchar(100) = NULL,
	@Address nvarchar(100) = NULL,
	@PostCode nvarchar(10) = NULL
AS
	SET NOCOUNT ON
	UPDATE UserBaseInfo SET NickName = @NickName, UserName = @UserName, Sex = @Sex, UserPhone = @UserPhone, UserMail = @UserMail,
		QQ = @QQ, HomePage = @HomePage, Address = @Address, PostCode = @PostCode
	WHERE UserID = @UserID
GO

-- 第 @PageNumber 页（从 1 开始），每页 @PageSize 条；返回值为全部记录数
CREATE PROCEDURE XPage
	@Fields varchar(500),
	@TableValue varchar(500),
	@OrderKey varchar(50),
	@IdentKey varchar(20),
	@PageSize int,
	@PageNumber int
AS
	SET NOCOUNT ON
	DECLARE @Sql nvarchar(4000), @Count int
	SET @Sql = N'SELECT @Count = COUNT(*) FROM ' + @TableValue
	EXEC sp_executesql @Sql, N'@Count int OUTPUT', @Count OUTPUT
	SET @Sql = N'SELECT ' + @Fields + N' FROM ' + @TableValue + N' ORDER BY ' + @OrderKey
		+ N' OFFSET (@PageNumber - 1) * @PageSize ROWS FETCH NEXT @PageSize ROWS ONLY'
	EXEC sp_executesql @Sql, N'@PageSize int, @PageNumber int', @PageSize, @PageNumber
	RETURN @Count
GO

-- @Action：1 注册，2 修改，3 删除；选出 1（完成）或 0，@ReturnID 为用户ID，未完成时为 '0'
CREATE PROCEDURE St_GlobalUser_CreateUpdateDelete
	@Action int,
	@UserID varchar(30) = NULL,
	@UserAccount nvarchar(50) = NULL,
	@UserPwd nvarchar(50) = NULL,
	@NickName nvarchar(50) = NULL,
	@UserName nvarchar(20) = NULL,
	@UserMail nvarchar(100) = NULL,
	@Sex nvarchar(2) = NULL,
	@UserPhone nvarchar(50) = NULL,
	@qq nvarchar(100) = NULL,
	@HomePage nvarchar(100) = NULL,
	@Address nvarchar(100) = NULL,
	@PostCode nvarchar(10) = NULL,
	@ReturnID varchar(30) OUTPUT
AS
	SET NOCOUNT ON
	SET @ReturnID = '0'
	IF @Action = 1 AND NOT EXISTS (SELECT UserID FROM UserAccount WHERE UserAccount = @UserAccount)
	BEGIN
		INSERT INTO UserAccount (UserAccount, UserPwd) VALUES (@UserAccount, @UserPwd)
		SET @ReturnID = CAST(SCOPE_IDENTITY() AS int)
		INSERT INTO UserBaseInfo (UserID, NickName, UserName, Sex, UserPhone, UserMail, QQ, HomePage, Address, PostCode)
		VALUES (@ReturnID, @NickName, @UserName, @Sex, @UserPhone, @UserMail, @qq, @HomePage, @Address, @PostCode)
	END
	ELSE IF @Action = 2 AND EXISTS (SELECT UserID FROM UserAccount WHERE UserID = @UserID)
	BEGIN
		UPDATE UserAccount SET UserAccount = @UserAccount, UserPwd = @UserPwd WHERE UserID = @UserID
		IF EXISTS (SELECT UserID FROM UserBaseInfo WHERE UserID = @UserID)
			UPDATE UserBaseInfo SET NickName = @NickName, UserName = @UserName, Sex = @Sex, UserPhone = @UserPhone, UserMail = @UserMail,
				QQ = @qq, HomePage = @HomePage, Address = @Address, PostCode = @PostCode
			WHERE UserID = @UserID
		ELSE
			INSERT INTO UserBaseInfo (UserID, NickName, UserName, Sex, UserPhone, UserMail, QQ, HomePage, Address, PostCode)
			VALUES (@UserID, @NickName, @UserName, @Sex, @UserPhone, @UserMail, @qq, @HomePage, @Address, @PostCode)
		SET @ReturnID = @UserID
	END
	ELSE IF @Action = 3 AND EXISTS (SELECT UserID FROM UserAccount WHERE UserID = @UserID)
	BEGIN
		DELETE FROM UserBaseInfo WHERE UserID = @UserID
		DELETE FROM UserAccount WHERE UserID = @UserID
		SET @ReturnID = @UserID
	END
	SELECT CASE WHEN @ReturnID = '0' THEN 0 ELSE 1 END
GO

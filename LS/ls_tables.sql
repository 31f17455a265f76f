-- The shared core's tables, in their plainest working form. Their rows are the host's data.
CREATE TABLE ls_managerrank ([id] [int] IDENTITY (1,1) not null primary key, [rank] [nvarchar] (50) not null);
CREATE TABLE ls_department ([id] [int] IDENTITY (1,1) not null primary key, [department] [nvarchar] (50) not null);
CREATE TABLE ls_staff ([id] [int] IDENTITY (1,1) not null primary key, [人员编号] [nvarchar] (50) not null, [姓名] [nvarchar] (50) not null, [所属机构] [nvarchar] (50) not null, [电话] [nvarchar] (50) null);
CREATE TABLE ls_stafflog ([id] [int] IDENTITY (1,1) not null primary key, [人员编号] [nvarchar] (50) not null, [姓名] [nvarchar] (50) not null, [所属机构] [nvarchar] (50) not null, [登录时间] [datetime] not null, [登录IP] [nvarchar] (50) not null);
CREATE TABLE ls_exception ([id] [int] IDENTITY (1,1) not null primary key, [place] [nvarchar] (200) null, [message] [nvarchar] (2000) null, [happentime] [datetime] not null);

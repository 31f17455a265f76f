-- Tables that CG reads and writes but does not install, in their plainest working form with the
-- columns the code uses: the purchase categories and the teaching notes (随笔). The host creates them.
CREATE TABLE cg_categories ([categoriesid] [nvarchar] (50) not null primary key);
CREATE TABLE sy_suibi ([id] [int] IDENTITY (1,1) not null primary key, [sourceid] [nvarchar] (50) null, [teacherid] [nvarchar] (50) null, [categories] [nvarchar] (50) null, [semestername] [nvarchar] (50) null, [coursecode] [nvarchar] (50) null, [grade] [nvarchar] (50) null, [classname] [nvarchar] (50) null, [sycontents] [text] null, [plandate] [datetime] null);

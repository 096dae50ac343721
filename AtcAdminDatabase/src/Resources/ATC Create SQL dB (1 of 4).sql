-- ATC-Administrator database, part 1 of 4 (run on master: the database).
-- Written for the EF model of AtcAdminDatabase (AtcAdminDbModel.ssdl) and the SQL of AdminSqlDal.
-- ServiceConfig runs the four parts in order on the chosen server and splits each at its batch separator lines.
IF DB_ID(N'ATC-Administrator') IS NULL
    CREATE DATABASE [ATC-Administrator]
GO
-- ATC-Administrator database, part 3 of 4 (run on master: database options).
-- Written for the EF model of AtcAdminDatabase (AtcAdminDbModel.ssdl) and the SQL of AdminSqlDal.
-- ServiceConfig runs the four parts in order on the chosen server and splits each at its batch separator lines.
ALTER DATABASE [ATC-Administrator] SET RECOVERY SIMPLE
GO
// Stands in for the hosted GALMEREX web services (Authentication.asmx, Data.asmx, Report.aspx): starts them.
GalmerexServer.Server.Build(args).Run();

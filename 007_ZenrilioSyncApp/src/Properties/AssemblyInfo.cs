// log4net reads its configuration (the log4net section of App.config) when the first logger is created.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]

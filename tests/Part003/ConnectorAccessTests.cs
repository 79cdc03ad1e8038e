using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.WelnoTec.InterfacesImpl;

namespace Zenrilio.Tests.Part003
{
    public class ConnectorAccessTests
    {
        // The launch arguments as the program maps them, pointing at the SQL Server stand-in (ZENRILIO_SQL overrides it).
        internal static ServiceArgsDtoAPI Args()
        {
            var cs = new SqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ZENRILIO_SQL") ?? "Data Source=127.0.0.1,14330;Initial Catalog=erp;User ID=sa;Password=sa");
            return new ServiceArgsDtoAPI { DataSource = cs.DataSource, InitialCatalog = cs.InitialCatalog, DatabaseUserUserName = cs.UserID, DatabaseUserPassword = cs.Password };
        }

        // The program loads the connector and calls Initialize: a caller signed with the project's key gets through
        // (the key check, then the database version check), any other caller is refused.
        [Fact]
        public void InitializeAcceptsOnlyACallerSignedWithTheProjectKey()
        {
            Assert.Null(Record.Exception(() => new SyncBaseLocalDB().Initialize(Args())));

            var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("UnsignedCaller"), AssemblyBuilderAccess.Run);
            var type = builder.DefineDynamicModule("UnsignedCaller").DefineType("Caller", TypeAttributes.Public);
            var method = type.DefineMethod("Call", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(SyncBaseLocalDB), typeof(ServiceArgsDtoAPI) });
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Callvirt, typeof(SyncBaseLocalDB).GetMethod("Initialize"));
            il.Emit(OpCodes.Ret);
            var call = type.CreateType().GetMethod("Call");
            var ex = Record.Exception(() => call.Invoke(null, new object[] { new SyncBaseLocalDB(), Args() }));
            Assert.IsType<MethodAccessException>(ex.InnerException);
        }

        // The connector's object dump (its extended log) lists plain properties and passes over indexers.
        [Fact]
        public void ObjectDumpListsPropertiesOfAnObjectWithAnIndexer()
        {
            Assert.Contains("-> Length = 3", "abc".ToDescriptiveString());
        }
    }
}

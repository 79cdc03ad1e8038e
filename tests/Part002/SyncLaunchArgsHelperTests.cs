/*
 * Exercises SyncLaunchArgsHelper in both directions. It parses plain or encrypted -params lists
 * into SyncLaunchArgs and SyncLaunchCommands, and saves them as an encrypted configuration file
 * per data source and catalog. It then reads them back with -config. Each test uses a fresh random
 * data source name, so its file cannot clash with another test's, and removes the file in finally.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Zenrilio.SyncCore.COMInterop;
using Zenrilio.SyncCore.Common.App;
using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.Tests.Part002
{
    public class SyncLaunchArgsHelperTests
    {
        [Fact]
        public void RawParamsAreParsedSavedEncryptedAndReadBackWithConfig()
        {
            var host = "T002_" + Guid.NewGuid().ToString("N");
            // The arguments mix the forms the parser accepts: one dash, a slash with a colon, two
            // dashes with an equals sign, a Base64 password variant, a switch with no value and a
            // switch followed by true.
            var args = new[] { "-params", "-raw", "-product", "GT", "-datasource", host, "/initialcatalog:Sklep",
                "--databaseuserusername=sa", "-databaseuserpasswordb64=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("tajne")),
                "-integratedsecurity", "-subiektsingleuser", "true", "-PodmiotName", "Firma Testowa", "-nexodeploymentsdirectory", @"C:\Nexo", "-send" };
            string file = null;
            try
            {
                // A successful parse also writes the configuration file that the later assertions
                // read.
                Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(args, out var launch, out var commands, false));
                Assert.Equal(ProductEnum.GT, launch.Product);
                Assert.Equal(host, launch.DataSource);
                Assert.Equal("Sklep", launch.InitialCatalog);
                Assert.Equal("sa", launch.DatabaseUserUserName);
                // The -databaseuserpasswordb64 value is stored decoded from Base64.
                Assert.Equal("tajne", launch.DatabaseUserPassword);
                Assert.True(launch.IntegratedSecurity); // a switch without a value
                Assert.True(launch.SubiektSingleUser);
                Assert.Equal("Firma Testowa", launch.PodmiotName);
                Assert.Equal(@"C:\Nexo", launch.NexoDeploymentsDirectory);
                Assert.True(commands.SendWizardData);
                Assert.False(commands.Delete || commands.Reset || commands.AttachToExistingWebsite);

                // The file is found through ConfigName, which for this data source and catalog is
                // the two joined by an underscore, as the next test's cleanup relies on.
                file = SyncLaunchArgsHelper.GetPodmiotConfigFilePath(launch.ConfigName);
                var saved = File.ReadAllBytes(file);
                // The password must not appear in the raw bytes, yet the XML decrypted with
                // EncoderMarkII holds the data source.
                Assert.DoesNotContain("tajne", Encoding.UTF8.GetString(saved));
                Assert.Contains("<DataSource>" + host, Encoding.UTF8.GetString(new EncoderMarkII().Decrypt(new MemoryStream(saved))));

                // -config restores the saved arguments, while the commands come only from this
                // call; of -delete and -send, only Delete is reported set.
                Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-config", launch.ConfigName, "-delete", "-send" }, out var read, out var readCommands, false));
                Assert.Equal("tajne", read.DatabaseUserPassword);
                Assert.Equal("Firma Testowa", read.PodmiotName);
                Assert.Equal(launch.GetConnectionString(), read.GetConnectionString());
                Assert.True(readCommands.Delete);
                Assert.False(readCommands.SendWizardData);
            }
            finally
            {
                if (file != null) File.Delete(file);
            }
        }

        [Fact]
        public void EncryptedParamsAreDecryptedAndSplitOnSpacesOutsideQuotes()
        {
            var host = "T002_" + Guid.NewGuid().ToString("N");
            var encoder = new EncoderMarkII();
            // Single quotes keep Firma Testowa as one value when the decrypted string is split on
            // spaces.
            var encrypted = encoder.Encrypt($"-product GT -datasource {host} -initialcatalog Sklep -podmiotname 'Firma Testowa' -databaseuserpassword p");
            try
            {
                // Without -raw, the value after -params is decrypted before it is split.
                Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-params", encrypted, "-attach" }, out var launch, out var commands, false));
                Assert.Equal(host, launch.DataSource);
                Assert.Equal("Firma Testowa", launch.PodmiotName);
                Assert.Equal("p", launch.DatabaseUserPassword);
                Assert.Contains("Data Source=" + host, launch.GetConnectionString()); // no database user name
                Assert.True(commands.AttachToExistingWebsite);
            }
            finally
            {
                // Parsing saved a configuration under the host and catalog name, and it is removed
                // here.
                File.Delete(SyncLaunchArgsHelper.GetPodmiotConfigFilePath(host + "_Sklep"));
            }
        }

        [Fact]
        public void NexoParamsKeepTheBossPasswordOfTheSavedConfiguration()
        {
            var host = "T002_" + Guid.NewGuid().ToString("N");
            var file = SyncLaunchArgsHelper.GetPodmiotConfigFilePath(host + "_Sklep");
            try
            {
                // A stored configuration with the boss password is written first.
                SyncLaunchArgsHelper.SaveLaunchArguments(new SyncLaunchArgs { Product = ProductEnum.Nexo, DataSource = host, InitialCatalog = "Sklep", SubiektUserPass = "szef" }, false);
                Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-params", "-raw", "-product", "Nexo", "-datasource", host, "-initialcatalog", "Sklep", "-subiektuserpass", "inne" },
                    out var launch, out _, false));
                // Parsing the same data source and catalog keeps the stored password, not the one
                // given on the command line.
                Assert.Equal("szef", launch.SubiektUserPass);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void BadArgumentsAreRejected()
        {
            // Empty arguments and a -config that names no existing file both return false.
            Assert.False(SyncLaunchArgsHelper.TryReadLaunchArguments(new string[0], out _, out _, false));
            Assert.False(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-config", "T002_" + Guid.NewGuid().ToString("N") }, out _, out _, false));

            // A config file that is not encrypted with EncoderMarkII.
            var name = "T002_" + Guid.NewGuid().ToString("N");
            var file = SyncLaunchArgsHelper.GetPodmiotConfigFilePath(name);
            File.WriteAllText(file, "<SyncLaunchArgs><DataSource>x</DataSource></SyncLaunchArgs>");
            try
            {
                // Reading the file fails and leaves launch null.
                Assert.False(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-config", name }, out var launch, out _, false));
                Assert.Null(launch);
            }
            finally
            {
                File.Delete(file);
            }

            // A product name that is not known.
            Assert.Throws<ArgumentException>(() => SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-params", "-raw", "-product", "Optima" }, out _, out _, false));
        }
    }
}

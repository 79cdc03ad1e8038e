/*
 * log4net pattern converter that writes the current user's local application data folder joined
 * with a fixed relative logs path.
 */
using log4net.Util;
using System;
using System.IO;

namespace Zenrilio.Sync.App.Log4Net
{
    public class LocalAppDataPathConverter : PatternConverter
    {
        protected override void Convert(TextWriter writer, Object state)
        {
            string specialFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string insertPath = @"Contoso\Torrorex\Logs\torrorex";

            writer.Write(Path.Combine(specialFolderPath, insertPath));
        }
    }
}

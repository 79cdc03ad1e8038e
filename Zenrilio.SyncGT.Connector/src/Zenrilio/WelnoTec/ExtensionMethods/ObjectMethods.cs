using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Zenrilio.WelnoTec.ExtensionMethods
{
    /// <summary>
    /// Metody związane z obiektami w ogóle.
    /// </summary>
    public static class ObjectMethods
    {
        /// <summary>
        /// Szczegółowo wypisuje wszystkie dostępne wartości w obiekcie. Metoda działa na podstawie 
        /// refleksji, więc nie będą wypisane wartości prywatne lub nieudostępnione przez getter.
        /// </summary>
        /// <param name="obj">Obiekt.</param>
        public static string ToDescriptiveString(this Object obj)
        {
            var sb = new StringBuilder("Obiekt").AppendLine();

            // A null object still gets the "Obiekt" header, so the output always has the same
            // first line.
            if (obj == null)
            {
                sb.Append("    null");
                return sb.ToString();
            }
            
            sb.AppendFormat(CultureInfo.InvariantCulture, "    Typu: {0}", obj.GetType().FullName)
              .AppendLine().AppendLine()
              .AppendLine("    Lista właściwości:");

            // This returns both instance and static public properties, and their order is not
            // guaranteed.
            PropertyInfo[] infos = obj.GetType().GetProperties();

            for (int i = 0; i < infos.Length; ++i)
            {
                // Indexers take arguments, so they have no single value to list.
                if (infos[i].GetIndexParameters().Length > 0)
                    continue;

                // Exceptions thrown by a property getter are not caught, so one failing getter
                // ends the whole dump.
                var value = infos[i].GetValue(obj, null);

                // InvariantCulture affects only the format string, while each value's own ToString
                // still uses the current culture.
                sb.AppendFormat(CultureInfo.InvariantCulture, 
                    "    -> {0} = {1}", infos[i].Name, value != null ? value.ToString() : "null")
                   .AppendLine();
            }

            return sb.ToString();
        }
    }
}

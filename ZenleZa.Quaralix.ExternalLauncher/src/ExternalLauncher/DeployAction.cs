using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Akcja wdrożenia zapisana w manifeście; biblioteka jej nie wykonuje, więc przechowuje element
    /// w postaci, w jakiej go odczytała, i tak samo go zapisuje.
    /// </summary>
    public sealed class DeployAction
    {
        private readonly XElement _element;

        private DeployAction(XElement element)
        {
            _element = element;
        }

        internal static DeployAction FromXElement(XElement element)
        {
            return new DeployAction(new XElement(element));
        }

        internal XElement ToXElement()
        {
            return new XElement(_element);
        }
    }
}

/*
 * Lists the start commands that service arguments can carry. The XmlEnum names equal the member
 * names, so XML serialization uses the same text that ServiceArgsBuilder writes and parses for
 * -SyncStartCommand.
 */
using System.Xml.Serialization;
namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    public enum SyncStartCommandEnum
    {
        [XmlEnum(Name = "None")]
        None = 0,
        [XmlEnum(Name = "Start")]
        Start = 1,
        [XmlEnum(Name = "Stop")]
        Stop = 2,
        [XmlEnum(Name = "Clean")]
        Clean = 3,
        [XmlEnum(Name = "NoTracking")]
        NoTracking = 4,
        [XmlEnum(Name = "TurnOnTracking")]
        TurnOnTracking = 5,
        [XmlEnum(Name = "AutoStart")]
        AutoStart = 6,
        [XmlEnum(Name = "Uninstall")]
        Uninstall = 7,
    }
}

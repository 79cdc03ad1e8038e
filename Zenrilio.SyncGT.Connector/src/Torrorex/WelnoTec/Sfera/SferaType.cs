/*
 * Two members, GT = 0 and Navireo = 1, numbered by declaration order.
 */
namespace Torrorex.WelnoTec.Sfera
{
    public enum SferaType
    {
        GT,
        Navireo
    }
}

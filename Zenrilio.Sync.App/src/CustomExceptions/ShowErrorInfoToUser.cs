/*
 * Two values, Never as 0 and Always as 1, for showing error information to the user.
 */
namespace Zenrilio.Sync.App.CustomExceptions
{
    public enum ShowErrorInfoToUser
    {
        Never = 0, Always = 1
    }
}

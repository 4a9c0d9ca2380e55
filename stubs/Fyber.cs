// Stand-in for the FyberPlugin SDK: Popup_InviteFriends imports the namespace and uses nothing from it.
namespace FyberPlugin
{
    public static class Fyber
    {
    }
}

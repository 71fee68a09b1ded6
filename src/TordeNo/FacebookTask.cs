/*
 * Names the pending Facebook job: none, or refresh friends or scores.
 */
namespace TordeNo
{
    public enum FacebookTask
    {
        None,
        UpdateFriendList,
        UpdateFriendScores
    }

 
}

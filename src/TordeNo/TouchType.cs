/*
 * Touch kinds; Walk is the only one listed.
 */
namespace TordeNo
{
    enum TouchType
    {
        Walk
    }


}

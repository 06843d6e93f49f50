/*
 * Names the possible registration states of a device.
 */
namespace PriraZo.Models
{
    public enum AnthemDeviceStatus
    {
        Registered,
        NotRegistered,
        LimitReached,
        NotUnique
    }
}

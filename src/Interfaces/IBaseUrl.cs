/*
 * Gives a base address as a string through Get.
 */
namespace PriraZo.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
    }
}

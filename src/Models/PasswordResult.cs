namespace PriraZo.Models
{
    /// <summary>
    /// The site's answer to a password-reset request.
    /// </summary>
    public class PasswordResult
    {
        public bool success { get; set; }

        public string message { get; set; }
    }
}

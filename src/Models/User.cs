/*
 * Account data returned by the user endpoint; token is sent as the Bearer token and cached.
 */
namespace Wpf.Ui.Demo.Mvvm.Models
{
    public class User
    {
        public string _id { get; set; }
        public string shortid { get; set; }
        public string nickname { get; set; }
        public string token { get; set; }
    }
}

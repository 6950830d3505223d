// Stands in for the Google Play services Java binding's Status class, which Result returns.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}

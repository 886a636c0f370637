namespace ZendeTix.Core.Model
{
    /// <summary>
    /// A sound the app can play.
    /// </summary>
    public enum ResourceModel { Notification, Success, Failure }
}

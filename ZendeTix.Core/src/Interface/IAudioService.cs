using ZendeTix.Core.Model;

namespace ZendeTix.Core.Interface
{
    public interface IAudioService
    {
        /// <summary>
        /// Play audio file.
        /// </summary>
        /// <param name="ResourceName">Notification ring. Support iOS and Android.</param>
        bool PlaySound(ResourceModel ResourceName);

        /// <summary>
        /// vibrator of cellphone.
        /// </summary>
        bool PlayVibrator(long milliseconds);
    }

}

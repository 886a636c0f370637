/*
 * Names for the glyphs of an icon font. Each constant is a one-character string whose code point
 * lies in the Unicode Private Use Area, so it shows as an icon only in text that uses the matching
 * font. The class holds nothing else.
 */
using System;

namespace ZendeTix.Core.Helper
{
    public class GrialShapesFont
    {
        /// <summary>
        /// Every member is const, so no instance is needed to read them.
        /// </summary>
        public GrialShapesFont()
        {
        }

        /// <summary>
        /// Because these values are const, they are copied into each calling assembly at compile
        /// time. Changing a code point here reaches callers only after they are rebuilt. The
        /// constants can also serve as switch case labels and attribute arguments.
        /// </summary>
        public const String AccountCircle = "\ue853";

        /// <summary>
        /// ArrowDown through ArrowUp sit on consecutive code points, U+E313 to U+E316.
        /// </summary>
        public const String ArrowDown = "\ue313";

        public const String ArrowLeft = "\ue314";

        public const String ArrowRight = "\ue315";

        public const String ArrowUp = "\ue316";

        public const String AttachFile = "\ue226";

        public const String Build = "\ue869";

        /// <summary>
        /// The bold arrows do not follow that order: down is U+E904, while left, right and up are
        /// U+E90C to U+E90E.
        /// </summary>
        public const String BoldArrowDown = "\ue904";

        public const String BoldArrowLeft = "\ue90c";

        public const String BoldArrowRight = "\ue90d";

        public const String BoldArrowUp = "\ue90e";

        /// <summary>
        /// The card constants use U+E90F and U+E911 to U+E913. U+E910, between them, is Error.
        /// </summary>
        public const String CardAmericaExpress = "\ue90f";

        public const String CardGiftcard = "\ue8f6";

        public const String CardMastercard = "\ue911";

        public const String CardPaypal = "\ue912";

        public const String CardVisa = "\ue913";

        public const String Carousel = "\ue8eb";

        public const String Certificate = "\ue901";

        public const String ChatBubble = "\ue0ca";

        public const String Check = "\ue5ca";

        public const String CheckBox = "\ue834";

        public const String CheckCircle = "\ue86c";

        public const String Circle = "\ue902";

        public const String Close = "\ue5cd";

        public const String Code = "\ue86f";

        public const String ColorPalette = "\ue3b7";

        public const String Copy = "\ue14d";

        public const String Create = "\ue150";

        public const String CreditCard = "\ue870";

        public const String CurrentLandscape = "\ue0d3";

        public const String CurrentPortrait = "\ue0d4";

        public const String Cut = "\ue14e";

        public const String Dashboard = "\ue871";

        public const String DesktopMac = "\ue30b";

        public const String DesktopWindows = "\ue30c";

        public const String Email = "\ue0be";

        public const String Error = "\ue910";

        public const String Event = "\ue878";

        public const String Eye = "\ue417";

        public const String Favorite = "\ue87d";

        public const String FavoriteBorder = "\ue87e";

        public const String FlashOn = "\ue3e7";

        public const String Folder = "\ue2c7";

        public const String FolderOpen = "\ue2c8";

        public const String Forum = "\ue926";

        public const String Group = "\ue7ef";

        public const String Help = "\ue887";

        public const String Hexagon = "\ue903";

        public const String Hourglass = "\ue88c";

        public const String InsertFile = "\ue24d";

        public const String InsertPhoto = "\ue251";

        public const String Label = "\ue892";

        public const String List = "\ue896";

        public const String LocalMovies = "\ue54d";

        public const String Lock = "\ue897";

        public const String LogoAndroid = "\ue859";

        public const String LogoApple = "\ue954";

        public const String LogoGrial = "\ue933";

        public const String LogoWindows = "\ue934";

        public const String Loop = "\ue028";

        public const String Menu = "\ue5d2";

        public const String Module = "\ue8f0";

        public const String Music = "\ue405";

        public const String Notifications = "\ue914";

        public const String OutlineCircle = "\ue905";

        public const String OutlineCircles = "\ue906";

        public const String OutlineThinCircle = "\ue907";

        public const String Paste = "\ue14f";

        public const String Person = "\ue7fd";

        public const String PhoneAndroid = "\ue324";

        public const String PhoneIphone = "\ue325";

        public const String PhotoCamera = "\ue412";

        public const String Place = "\ue55f";

        public const String Power = "\ue8ac";

        public const String Public = "\ue80b";

        public const String QueryBuilder = "\ue8ae";

        public const String RoundOutlineRectangle = "\ue908";

        public const String RoundRectangle = "\ue909";

        public const String RoundedRectangle = "\ue90a";

        public const String School = "\ue80c";

        public const String Search = "\ue8b6";

        public const String Send = "\ue163";

        public const String Settings = "\ue8b8";

        public const String SettingsApplications = "\ue8b9";

        public const String SettingsRestore = "\ue8ba";

        public const String Share = "\ue80d";

        public const String ShoppingCart = "\ue8cc";

        public const String SocialFacebook = "\ue93f";

        public const String SocialFacebookVariant = "\ue940";

        public const String SocialGooglePlus = "\ue941";

        public const String SocialInstagram = "\ue942";

        public const String SocialLinkedin = "\ue943";

        public const String SocialTwitter = "\ue944";

        public const String SocialVimeo = "\ue945";

        public const String SocialWhatsapp = "\ue946";

        public const String SocialYoutube = "\ue948";

        public const String SocialYoutubeVariant = "\ue947";

        public const String Star = "\ue838";

        public const String StarBorder = "\ue83a";

        public const String StarHalf = "\ue839";

        /// <summary>
        /// Storage and Tasks hold the same character, U+E1DB, so they draw the same glyph and
        /// compare equal as strings.
        /// </summary>
        public const String Storage = "\ue1db";

        public const String Tab = "\ue8d8";

        public const String TabletAndroid = "\ue330";

        public const String TabletMac = "\ue331";

        /// <summary>
        /// This has the same value as Storage, so the two cannot both be case labels in one switch.
        /// </summary>
        public const String Tasks = "\ue1db";

        public const String Triangle = "\ue90b";

        public const String Tune = "\ue429";

        public const String Warning = "\ue915";

        public const String WebAsset = "\ue069";

        public const String Whatshot = "\ue029";

        public const String ZoomIn = "\ue8ff";

        public const String ZoomOut = "\ue900";

        /// <summary>
        /// The constants from here to the end take consecutive code points, U+E916 to U+E91D.
        /// </summary>
        public const String IpadStrokeDevice = "\ue916";

        public const String IphoneStrokeDevice = "\ue917";

        public const String AndroidPhoneStrokeDevice = "\ue918";

        public const String AndroidTabletStrokeDevice = "\ue919";

        public const String LogoLottie = "\ue91a";

        public const String LogoVisualStudio = "\ue91b";

        public const String LogoXamarinStudio = "\ue91c";

        public const String LogoUxdivers = "\ue91d";
    }
}

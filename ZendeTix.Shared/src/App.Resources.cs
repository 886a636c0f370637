/*
 * Builds the app's resource dictionary in code: converters, colours, implicit and keyed styles,
 * and per-platform sizes and images, made through small helpers. Several styles read colours by
 * DynamicResource key, so those keys must stay in the dictionary.
 */
using System.Collections.Generic;
using ZendeTix.Core.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZendeTix.Shared
{
    /// <summary>
    /// Application resources: colours, converters, images and styles.
    /// </summary>
    public partial class App : Application
    {
        private void InitializeComponent()
        {
            const string fontFamily = "微软雅黑";

            ResourceDictionary resources = new ResourceDictionary();
            Resources = resources;

            OnPlatform<double> entryFont = new OnPlatform<double>();
            entryFont.Android = 14d;
            entryFont.iOS = 15d;
            resources.Add("EntryFont", entryFont);

            resources.Add("FileTypeColorConverter", new FileTypeColorConverter());
            resources.Add("FileTypeTextConverter", new FileTypeTextConverter());
            resources.Add("FileTypeConverter", new FileTypeConverter());
            resources.Add("FormulaExpressConverter", new FormulaExpressConverter());
            resources.Add("SplitStringConverter", new SplitStringConverter());
            resources.Add("StatusConverter", new StatusConverter());
            resources.Add("ShowAvatarConverter", new ShowAvatarConverter());
            resources.Add("OrderStatusEndableConverter", new OrderStatusEndableConverter());
            resources.Add("StripHtmlConverter", new StripHtmlConverter());
            resources.Add("BadgeCountTextConverter", new BadgeCountTextConverter());
            resources.Add("ReverseBooleanConverter", new ReverseBooleanConverter());
            resources.Add("CountToVisibleConverter", new CountToVisibleConverter());
            resources.Add("ItemTappedEventArgsConverter", new ItemTappedEventArgsConverter());
            resources.Add("DateTimeFormatConverter", new DateTimeFormatConverter());
            resources.Add("ItemVisibilityEventArgstemConverter", new ItemVisibilityEventArgstemConverter());
            resources.Add("NumberToVisibleConverter", new NumberToVisibleConverter());

            resources.Add("BlackColor", Color.FromHex("#000000"));
            resources.Add("BackgroundColor", Color.FromHex("#181818"));
            resources.Add("MenuBackgroundColor", Color.FromHex("#272627"));
            resources.Add("MenuTextColor", Color.FromHex("#B9B8B9"));
            resources.Add("WhiteColor", Color.FromHex("#FFFFFF"));
            resources.Add("CommonButtonBackground", Color.FromHex("#1899E3"));
            resources.Add("StartOrderButtonBackground", Color.FromHex("#1899E3"));
            resources.Add("LoginColor", Color.FromHex("#02C158"));

            resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 14d),
                    CreateSetter(Label.FontFamilyProperty, fontFamily)
                }
            });

            resources.Add(new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 14d),
                    CreateSetter(Button.FontFamilyProperty, fontFamily)
                }
            });

            resources.Add(new Style(typeof(Entry))
            {
                Triggers =
                {
                    new Trigger(typeof(Entry)) { Property = VisualElement.IsFocusedProperty, Value = true }
                },
                Setters =
                {
                    CreateSetter(Entry.FontSizeProperty, 14d),
                    CreateSetter(Entry.FontFamilyProperty, fontFamily),
                    CreateSetter(VisualElement.HeightRequestProperty, CreatePlatformSize(35d, 39d))
                }
            });

            resources.Add("SplitterBoxViewStyle", new Style(typeof(BoxView))
            {
                Setters =
                {
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.Fill),
                    CreateSetter(VisualElement.HeightRequestProperty, 1d),
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.FromHex("#d4d5d7"))
                }
            });

            resources.Add("ListTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, fontFamily),
                    CreateSetter(Label.FontSizeProperty, 16d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#202020"))
                }
            });

            resources.Add("ListSubTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, fontFamily),
                    CreateSetter(Label.FontSizeProperty, 14d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#202020"))
                }
            });

            resources.Add("TipsLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 12d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#888888"))
                }
            });

            resources.Add("TitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 20d),
                    CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Center),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#121212"))
                }
            });

            resources.Add("SubTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 14d),
                    CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Center),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#222222"))
                }
            });

            resources.Add("TableItemNameLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 15d),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#121212"))
                }
            });

            resources.Add("TableItemValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 15d),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#919191"))
                }
            });

            resources.Add("GeneralCommandButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("ImportantCommandButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.FromHex("#e60012")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("TabGeneralCommandButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("StatusCommandButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("StatusCommandOrdersButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("StartOrderButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("ListMenuLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 15d),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand)
                }
            });

            resources.Add("ListMenuHeaderImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    CreateSetter(VisualElement.HeightRequestProperty, 24d),
                    CreateSetter(VisualElement.WidthRequestProperty, 24d)
                }
            });

            OnPlatform<ImageSource> rightArrowImage = CreatePlatformImage("ico_pull_right.png");
            resources.Add("RightArrowImage", rightArrowImage);
            OnPlatform<ImageSource> chatLeftImage = CreatePlatformImage("ico_chat_left.png");
            resources.Add("ChatLeftImage", chatLeftImage);
            OnPlatform<ImageSource> chatRightImage = CreatePlatformImage("ico_chat_right.png");
            resources.Add("ChatRightImage", chatRightImage);

            resources.Add("JumpMenuRightImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    CreateSetter(VisualElement.HeightRequestProperty, 12d),
                    CreateSetter(VisualElement.WidthRequestProperty, 12d),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(Image.SourceProperty, rightArrowImage)
                }
            });

            resources.Add("ListMenuRightImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    CreateSetter(VisualElement.HeightRequestProperty, 12d),
                    CreateSetter(VisualElement.WidthRequestProperty, 12d),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.End),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(Image.SourceProperty, rightArrowImage)
                }
            });

            resources.Add("LeftChatSplitterImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    CreateSetter(VisualElement.HeightRequestProperty, 5d),
                    CreateSetter(VisualElement.WidthRequestProperty, 5d),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(Image.SourceProperty, chatLeftImage)
                }
            });

            resources.Add("RightChatSplitterImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    CreateSetter(VisualElement.HeightRequestProperty, 5d),
                    CreateSetter(VisualElement.WidthRequestProperty, 5d),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(Image.SourceProperty, chatRightImage)
                }
            });

            resources.Add("GridStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center)
                }
            });

            resources.Add("NoticeListTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 14d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#121212")),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand),
                    CreateSetter(Label.LineBreakModeProperty, LineBreakMode.TailTruncation)
                }
            });

            resources.Add("NoticeTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 20d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#121212")),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center)
                }
            });

            resources.Add("NoticePublicTime", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 13d),
                    CreateSetter(Label.TextColorProperty, Color.Gray),
                    CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start)
                }
            });

            resources.Add("NoticeBody", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 15d),
                    CreateSetter(Label.TextColorProperty, Color.FromHex("#121212")),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.Center),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand)
                }
            });

            resources.Add("TabButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.BorderRadiusProperty, 5),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(VisualElement.WidthRequestProperty, 100d),
                    CreateSetter(VisualElement.HeightRequestProperty, CreatePlatformSize(20d, 30d))
                }
            });

            resources.Add("TabButtonOnStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.BorderRadiusProperty, 5),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(Button.BorderWidthProperty, 1d),
                    CreateSetter(VisualElement.WidthRequestProperty, 100d)
                }
            });

            resources.Add("ServiceListButtonOffStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.BorderRadiusProperty, 0),
                    CreateSetter(Button.FontSizeProperty, 14d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand)
                }
            });

            resources.Add("TabButtonOffStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.BorderRadiusProperty, 5),
                    CreateSetter(Button.TextColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.White),
                    CreateSetter(Button.BorderColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(Button.BorderWidthProperty, 1d),
                    CreateSetter(VisualElement.WidthRequestProperty, 100d)
                }
            });

            resources.Add("OutgoingConversationFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.FromHex("#02c158")),
                    CreateSetter(Frame.OutlineColorProperty, Color.FromHex("#02c158")),
                    CreateSetter(Frame.HasShadowProperty, false),
                    CreateSetter(Layout.PaddingProperty, new Thickness(5d))
                }
            });

            resources.Add("OutgoingImageConversationFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.Transparent),
                    CreateSetter(VisualElement.WidthRequestProperty, 118d),
                    CreateSetter(Layout.PaddingProperty, new Thickness(0d)),
                    CreateSetter(Frame.HasShadowProperty, false)
                }
            });

            resources.Add("ListStatusCommandButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontSizeProperty, 16d),
                    CreateSetter(Button.TextColorProperty, Color.White),
                    CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CommonButtonBackground")),
                    CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Fill),
                    CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.Fill),
                    CreateSetter(VisualElement.HeightRequestProperty, 60d)
                }
            });

            resources.Add("IncomingConversationFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.White),
                    CreateSetter(Frame.OutlineColorProperty, Color.FromHex("#d7d4d4")),
                    CreateSetter(Frame.HasShadowProperty, false),
                    CreateSetter(Layout.PaddingProperty, new Thickness(5d))
                }
            });

            resources.Add("IncomingImageConversationFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.Transparent),
                    CreateSetter(VisualElement.WidthRequestProperty, 118d),
                    CreateSetter(Layout.PaddingProperty, new Thickness(0d)),
                    CreateSetter(Frame.HasShadowProperty, false)
                }
            });

            resources.Add("AccentColor", Color.FromHex("#1899E3"));
            resources.Add("BaseTextColor", Color.FromHex("#666666"));
            resources.Add("BasePageColor", Color.FromHex("#FFFFFF"));
            resources.Add("IconsFontFamily", "grialshapes");
            resources.Add("GrialShapesFontFamily", "grialshapes");

            resources.Add("FontIconBase", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, new DynamicResource("GrialShapesFontFamily"))
                }
            });

            resources.Add("DownloadAppLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 18d),
                    CreateSetter(Label.FontFamilyProperty, fontFamily)
                }
            });
        }

        private static Setter CreateSetter(BindableProperty property, object value)
        {
            return new Setter { Property = property, Value = value };
        }

        /// <summary>
        /// The iOS value comes first, so CreatePlatformSize(35d, 39d) gives Entry a height of 35 on
        /// iOS and 39 on Android.
        /// </summary>
        private static OnPlatform<double> CreatePlatformSize(double iOS, double android)
        {
            OnPlatform<double> size = new OnPlatform<double>();
            size.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = iOS });
            size.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = android });
            return size;
        }

        private static OnPlatform<ImageSource> CreatePlatformImage(string fileName)
        {
            OnPlatform<ImageSource> image = new OnPlatform<ImageSource>();
            image.Platforms.Add(new On { Platform = new List<string> { "Android", "iOS" }, Value = fileName });
            // On Windows the image is read from the Assets folder, so "ico_pull_right.png" becomes
            // "Assets/ico_pull_right.png".
            image.Platforms.Add(new On { Platform = new List<string> { "Windows" }, Value = "Assets/" + fileName });
            return image;
        }
    }
}

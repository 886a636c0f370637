/*
 * Builds a hard-coded table of regions, each a RegionModel pairing a localized name from
 * AppResources with a number string, and exposes it through DataList. The constructor fills
 * DataList with Init and then copies those entries into RegionList, which stays the unfiltered
 * source for every later search. Search rebuilds DataList in place from RegionList by substring
 * matches on number and name, or, for null or empty text, clears it and rebuilds it by running
 * Init again. SelectDeviceCommand writes the chosen entry's name and number into UserSession,
 * awaits App.Navigation.PopAsync, and only then calls End.
 */
using System;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using System.Collections.Generic;
using System.Linq;

namespace ZendeTix.Shared.ViewModel
{
    /// <summary>
    /// Inherits from ViewModelBase, which supplies the Set helper used by both properties and the
    /// End method called after a selection.
    /// </summary>
    public class RegionViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the collection that Search and Init edit. The shown code assigns it
        /// once, in the constructor, and afterwards changes only its contents (Clear, Add,
        /// AddRange), so anything holding the collection keeps getting the current entries.
        /// </summary>
        ObservableRangeCollection<RegionModel> _DataList;
        /// <summary>
        /// Current list of regions, either the full table or a filtered subset. Search empties it
        /// and refills it from RegionList. The reset path calls Init instead, which refills it with
        /// fresh RegionModel instances.
        /// </summary>
        public ObservableRangeCollection<RegionModel> DataList
        {
            get { return _DataList; }
            // Assigning a new collection through Set replaces the instance that Search and Init
            // write into. RegionList is not touched, so a later Search still filters the original
            // table into whatever collection is now assigned.
            set { Set(ref _DataList, value); }
        }

        string _SearchText;
        /// <summary>
        /// Stored through the same Set helper as DataList. Search takes its text as a parameter and
        /// does not read this property.
        /// </summary>
        public string SearchText
        {
            get { return _SearchText; }
            set { Set(ref _SearchText, value); }
        }

        /// <summary>
        /// Master copy of the full table, filled once by the constructor. Search reads it but never
        /// changes it, so clearing DataList never loses entries. It is a public mutable field, so
        /// any entry added to it from outside also becomes searchable.
        /// </summary>
        public List<RegionModel> RegionList = new List<RegionModel>();
        /// <summary>
        /// The order of steps matters here: create DataList, fill it, then snapshot it into
        /// RegionList. With any other order, either Init has no collection to add to or RegionList
        /// ends up empty.
        /// </summary>
        public RegionViewModel()
        {
            // Must come before Init, because Init calls DataList.Add and would hit a null
            // collection otherwise.
            DataList = new ObservableRangeCollection<RegionModel>();
            // After this call DataList holds all 240 entries in the order Init adds them.
            Init();
            // Copies the same RegionModel references into a separate List. A later DataList.Clear
            // empties only the observable collection, so RegionList keeps all 240 entries.
            RegionList.AddRange(DataList);
        }

        /// <summary>
        /// Filters RegionList into DataList with two passes. The first takes entries whose number
        /// contains the text. The second takes entries whose lowercased name contains the
        /// lowercased text. Each pass keeps RegionList order, and number matches come before name
        /// matches. An entry that matches in both passes is added once by each pass. Null or empty
        /// text instead restores the full table by calling Init.
        /// </summary>
        public void Search(string searchText)
        {
            // null and "" both go to the reset path below. Whitespace such as " " is not empty, so
            // it is searched as text and usually matches no numbers.
            if (!string.IsNullOrEmpty(searchText))
            {
                // Clearing first makes the results replace the previous contents instead of adding
                // to them.
                DataList.Clear();
                // string.Contains is an ordinal, case-sensitive substring test, so it matches
                // anywhere in the number string. For example, "126" matches Language_RAway
                // ("1264") and then Language_RAntiguaandbarbuda ("1268"), in that order. Because
                // "1" is a substring of many numbers, typing "1" matches a large part of the
                // table. Every entry needs a non-null number, or this pass throws.
                DataList.AddRange(RegionList.Where(x=>x.number.Contains(searchText)).ToList());
                // Both sides are lowered with ToLower, which uses the current culture, so the
                // match ignores case. For example, if the resource text is "Chile", typing "CHI"
                // matches because both sides become "chi". Every entry needs a non-null name, or
                // this pass throws.
                DataList.AddRange(RegionList.Where(x => x.name.ToLower().Contains(searchText.ToLower())).ToList());
                // Returning here keeps the reset path from clearing the results just built.
                return;
            }
            // Init only appends, so DataList must be emptied first or the table would appear
            // twice.
            DataList.Clear();
            // Rebuilds the full table from new RegionModel objects with names read from
            // AppResources again. DataList then holds different instances from those in
            // RegionList, which still holds the objects created in the constructor.
            Init();
        }

        /// <summary>
        /// Appends 240 entries to DataList in a fixed order that is not alphabetical. It never
        /// clears, so calling it twice without a Clear doubles the list. Numbers are digit strings
        /// with no leading plus. Several numbers appear on more than one entry, for example "44"
        /// four times, "61" and "590" three times each, and "1", "7" and "47" twice each. Some
        /// names appear with more than one number.
        /// </summary>
        public void Init()
        {

            // Each name is read from its AppResources property at the moment Init runs. The reset
            // path in Search therefore reads these properties again rather than reusing the names
            // held in RegionList.
            DataList.Add(new RegionModel { name= AppResources.Language_RChina, number = "86" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAlbania, number = "355" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAlgeria, number = "213" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAfghanistan, number = "93" });
            DataList.Add(new RegionModel { name = AppResources.Language_RArgentina, number = "54" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIreland, number = "353" });
            DataList.Add(new RegionModel { name = AppResources.Language_REgypt, number = "20" });
            DataList.Add(new RegionModel { name = AppResources.Language_REthiopia, number = "251" });
            DataList.Add(new RegionModel { name = AppResources.Language_REstonia, number = "372" });
            DataList.Add(new RegionModel { name = AppResources.Language_RUnited, number = "971" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAruba, number = "297" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAndorra, number = "376" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAngola, number = "244" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAway, number = "1264" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAntiguaandbarbuda, number = "1268" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAustralia, number = "61" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAustria, number = "43" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMacauChina, number = "853" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAzerbaijan, number = "994" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBarbados, number = "1246" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPapuaNewGuinea, number = "675" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBahamas, number = "1242" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBelarus, number = "375" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBermuda, number = "1441" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPakistan, number = "92" });
            DataList.Add(new RegionModel { name = AppResources.Language_RParaguay, number = "595" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPalestine, number = "970" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBahrain, number = "973" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPanama, number = "507" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBulgaria, number = "359" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBrazil, number = "55" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNorthernMarianaIslands, number = "1670" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBenin, number = "229" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBelgium, number = "32" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIceland, number = "354" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBotswana, number = "267" });
            // Language_RPuertoRico is used for two entries with different numbers ("1939" here,
            // "1787" next). Both match a search for that name and appear as separate rows.
            DataList.Add(new RegionModel { name = AppResources.Language_RPuertoRico, number = "1939" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPuertoRico, number = "1787" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPoland, number = "48" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBolivia, number = "591" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBelize, number = "501" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBosniaAndHerzegovina, number = "387" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBhutan, number = "975" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBurkinaFaso, number = "226" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBurundi, number = "257" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNorthKorea, number = "850" });
            DataList.Add(new RegionModel { name = AppResources.Language_REquatorialGuinea, number = "240" });
            DataList.Add(new RegionModel { name = AppResources.Language_RDenmark, number = "45" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGermany, number = "49" });
            DataList.Add(new RegionModel { name = AppResources.Language_REastTimor, number = "670" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTogo, number = "228" });
            // Language_RDominicanRepublic appears three times with numbers "1809", "1849" and
            // "1829". A number search for "18" matches all three along with other numbers that
            // contain "18".
            DataList.Add(new RegionModel { name = AppResources.Language_RDominicanRepublic, number = "1809" });
            DataList.Add(new RegionModel { name = AppResources.Language_RDominicanRepublic, number = "1849" });
            DataList.Add(new RegionModel { name = AppResources.Language_RDominicanRepublic, number = "1829" });
            DataList.Add(new RegionModel { name = AppResources.Language_RDominic, number = "1767" });
            DataList.Add(new RegionModel { name = AppResources.Language_REcuador, number = "593" });
            DataList.Add(new RegionModel { name = AppResources.Language_REritrea, number = "291" });
            // Shares the number "7" with Language_RHaskstein below, so a number search for "7"
            // returns both, plus every other number that contains a 7.
            DataList.Add(new RegionModel { name = AppResources.Language_RRussia, number = "7" });
            DataList.Add(new RegionModel { name = AppResources.Language_RFrance, number = "33" });
            DataList.Add(new RegionModel { name = AppResources.Language_RtheFaroeIslands, number = "298" });
            DataList.Add(new RegionModel { name = AppResources.Language_RVatican, number = "379" });
            DataList.Add(new RegionModel { name = AppResources.Language_RFrenchPolynesia, number = "689" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSaintMartin, number = "590" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSpellGuyana, number = "594" });
            DataList.Add(new RegionModel { name = AppResources.Language_RFiji, number = "679" });
            DataList.Add(new RegionModel { name = AppResources.Language_RThePhilippines, number = "63" });
            DataList.Add(new RegionModel { name = AppResources.Language_RFinland, number = "358" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCapeVerde, number = "238" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTheFalklandIslands, number = "500" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGambia, number = "220" });
            // Language_RCongo is used twice, with "242" and "243". A name search for it returns
            // both rows, which differ only in number.
            DataList.Add(new RegionModel { name = AppResources.Language_RCongo, number = "242" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCongo, number = "243" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGreenland, number = "299" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGrenada, number = "1473" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGeorgia, number = "995" });
            DataList.Add(new RegionModel { name = AppResources.Language_RColombia, number = "57" });
            // One of four entries with the number "44", along with Language_RIsleOfMan,
            // Language_RBritish and Language_RJersey. Selecting any of them stores the same
            // RegionNumber but a different RegionName.
            DataList.Add(new RegionModel { name = AppResources.Language_RGuernsey, number = "44" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCostaRica, number = "506" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuadeloupe, number = "590" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuam, number = "1671" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCuba, number = "53" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuyana, number = "592" });
            DataList.Add(new RegionModel { name = AppResources.Language_RHaiti, number = "509" });
            DataList.Add(new RegionModel { name = AppResources.Language_RKorea, number = "82" });
            DataList.Add(new RegionModel { name = AppResources.Language_RHaskstein, number = "7" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMontenegro, number = "382" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNetherlands, number = "31" });
            DataList.Add(new RegionModel { name = AppResources.Language_RHonduras, number = "504" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCaribbeanNetherlands, number = "599" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGhana, number = "233" });
            // Shares "1" with Language_RAmerica. Since number matching is by substring, these two
            // appear in results for "1" alongside every other number containing a 1.
            DataList.Add(new RegionModel { name = AppResources.Language_RCanada, number = "1" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCambodia, number = "855" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGabon, number = "241" });
            DataList.Add(new RegionModel { name = AppResources.Language_RDjibouti, number = "253" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCzechRepublic, number = "420" });
            DataList.Add(new RegionModel { name = AppResources.Language_RKyrghyzstan, number = "996" });
            DataList.Add(new RegionModel { name = AppResources.Language_RKiribati, number = "686" });
            DataList.Add(new RegionModel { name = AppResources.Language_RZimbabwe, number = "263" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuinea, number = "224" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuineaBissau, number = "245" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCaymanIslands, number = "1345" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCameroon, number = "237" });
            DataList.Add(new RegionModel { name = AppResources.Language_RQatar, number = "974" });
            // Shares "61" with Language_RAustralia and Language_RChristmasIsland, so a search for
            // "61" returns all three along with numbers such as "261".
            DataList.Add(new RegionModel { name = AppResources.Language_RCocosIslands, number = "61" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCroatia, number = "385" });
            DataList.Add(new RegionModel { name = AppResources.Language_RComorin, number = "269" });
            DataList.Add(new RegionModel { name = AppResources.Language_RKenya, number = "254" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIvoryCoast, number = "225" });
            DataList.Add(new RegionModel { name = AppResources.Language_RKuwait, number = "965" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCookIslands, number = "682" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLesotho, number = "266" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLaoPeoplesDemocraticRepublic, number = "856" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLatvia, number = "371" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLebanon, number = "961" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLiberia, number = "231" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLibya, number = "218" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLiechtenstein, number = "423" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLithuania, number = "370" });
            DataList.Add(new RegionModel { name = AppResources.Language_RRomania, number = "40" });
            DataList.Add(new RegionModel { name = AppResources.Language_RLuxembourg, number = "352" });
            DataList.Add(new RegionModel { name = AppResources.Language_RRwanda, number = "250" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMadagascar, number = "261" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIsleOfMan, number = "44" });
            DataList.Add(new RegionModel { name = AppResources.Language_Rmaldives, number = "960" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMalta, number = "356" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMalaysia, number = "60" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMalawi, number = "265" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMali, number = "223" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMauritius, number = "230" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMauritania, number = "222" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMacedonia, number = "389" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMarshallIslands, number = "692" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMartinique, number = "596" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMayotte, number = "262" });
            // The second entry with number "1". Search does nothing to tell it apart from
            // Language_RCanada; the two rows differ only in their localized names.
            DataList.Add(new RegionModel { name = AppResources.Language_RAmerica, number = "1" });
            DataList.Add(new RegionModel { name = AppResources.Language_RAmericanSamoa, number = "1684" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMongolia, number = "976" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBangladesh, number = "880" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMontserrat, number = "1664" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBurma, number = "95" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTheFederatedStatesOfMicronesia, number = "691" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPeru, number = "51" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMoldova, number = "373" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMorocco, number = "212" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMonaco, number = "377" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMozambique, number = "258" });
            DataList.Add(new RegionModel { name = AppResources.Language_RMexico, number = "52" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNamibia, number = "264" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSouthAfrica, number = "27" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSouthSudan, number = "211" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNauru, number = "674" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNepal, number = "977" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNicaragua, number = "505" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNiger, number = "227" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNigeria, number = "234" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNiue, number = "683" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNorfolkIsland, number = "672" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNorway, number = "47" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPalau, number = "680" });
            DataList.Add(new RegionModel { name = AppResources.Language_RPortugal, number = "351" });
            DataList.Add(new RegionModel { name = AppResources.Language_RJapan, number = "81" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSweden, number = "46" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSwiss, number = "41" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSalvador, number = "503" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSerbia, number = "381" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSierraLeone, number = "232" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSenegal, number = "221" });
            DataList.Add(new RegionModel { name = AppResources.Language_RCyprus, number = "357" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSeychelles, number = "248" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSamoa, number = "685" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSaudiArabia, number = "966" });
            // The third entry with "590", alongside Language_RSaintMartin and
            // Language_RGuadeloupe.
            DataList.Add(new RegionModel { name = AppResources.Language_RSaintBarthelemy, number = "590" });
            DataList.Add(new RegionModel { name = AppResources.Language_RChristmasIsland, number = "61" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSaoTomeAndPrincipe, number = "239" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSaintHelena, number = "290" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTheFederationOfSaintKittsAndNevis, number = "1869" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSaintLucia, number = "1758" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSintMaarten, number = "1721" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSanMarino, number = "378" });
            DataList.Add(new RegionModel { name = AppResources.Language_REgyptAndMikron, number = "508" });
            DataList.Add(new RegionModel { name = AppResources.Language_RsaintVincentAndTheGrenadines, number = "1784" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSriLanka, number = "94" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSlovakia, number = "421" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSlovenia, number = "386" });
            // Shares "47" with Language_RNorway. A number search for "47" also matches "1473".
            DataList.Add(new RegionModel { name = AppResources.Language_RSvalbardAndJanMayen, number = "47" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSwaziland, number = "268" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSudan, number = "249" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSurinam, number = "597" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSolomonIslands, number = "677" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSomalia, number = "252" });
            DataList.Add(new RegionModel { name = AppResources.Language_RThailand, number = "66" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTaiwanChina, number = "886" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTajikistan, number = "992" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTonga, number = "676" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTanzania, number = "255" });
            DataList.Add(new RegionModel { name = AppResources.Language_RturksAndCaicosIslands, number = "1649" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTrinidadAndTobago, number = "1868" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTurkey, number = "90" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTurkmenistan, number = "993" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTunisia, number = "216" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTokelau, number = "690" });
            DataList.Add(new RegionModel { name = AppResources.Language_RTuvalu, number = "688" });
            DataList.Add(new RegionModel { name = AppResources.Language_RWalisAndFortuna, number = "681" });
            DataList.Add(new RegionModel { name = AppResources.Language_RVanuatu, number = "678" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGuatemala, number = "502" });
            DataList.Add(new RegionModel { name = AppResources.Language_RVirginIslands, number = "1340" });
            DataList.Add(new RegionModel { name = AppResources.Language_RVenezuela, number = "58" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBrunei, number = "673" });
            DataList.Add(new RegionModel { name = AppResources.Language_RUganda, number = "256" });
            DataList.Add(new RegionModel { name = AppResources.Language_RUkraine, number = "380" });
            DataList.Add(new RegionModel { name = AppResources.Language_RUruguay, number = "598" });
            DataList.Add(new RegionModel { name = AppResources.Language_RUzbekistan, number = "998" });
            DataList.Add(new RegionModel { name = AppResources.Language_RHongKongChina, number = "852" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSpain, number = "34" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGreece, number = "30" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSingapore, number = "65" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNewCaledonia, number = "687" });
            DataList.Add(new RegionModel { name = AppResources.Language_RNewZealand, number = "64" });
            DataList.Add(new RegionModel { name = AppResources.Language_RHungary, number = "36" });
            DataList.Add(new RegionModel { name = AppResources.Language_RSyria, number = "963" });
            DataList.Add(new RegionModel { name = AppResources.Language_RJamaica, number = "1876" });
            DataList.Add(new RegionModel { name = AppResources.Language_RArmenia, number = "374" });
            DataList.Add(new RegionModel { name = AppResources.Language_RYemen, number = "967" });
            DataList.Add(new RegionModel { name = AppResources.Language_RItaly, number = "39" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIraq, number = "964" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIran, number = "98" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIndia, number = "91" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIndonesia, number = "62" });
            // "44" again. A number search for "44" also matches numbers such as "244" and "1441",
            // not just the four entries that carry "44" exactly.
            DataList.Add(new RegionModel { name = AppResources.Language_RBritish, number = "44" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBritishVirginIslands, number = "1284" });
            DataList.Add(new RegionModel { name = AppResources.Language_RBritishIndianOceanTerritory, number = "246" });
            DataList.Add(new RegionModel { name = AppResources.Language_RIsrael, number = "972" });
            DataList.Add(new RegionModel { name = AppResources.Language_RJordan, number = "962" });
            DataList.Add(new RegionModel { name = AppResources.Language_RVietnam, number = "84" });
            DataList.Add(new RegionModel { name = AppResources.Language_RZambia, number = "260" });
            DataList.Add(new RegionModel { name = AppResources.Language_RJersey, number = "44" });
            DataList.Add(new RegionModel { name = AppResources.Language_RChad, number = "235" });
            DataList.Add(new RegionModel { name = AppResources.Language_RGibraltar, number = "350" });
            DataList.Add(new RegionModel { name = AppResources.Language_RChile, number = "56" });
            // Last entry. Anything appended after this point also ends up in RegionList, because
            // the constructor copies DataList only after Init returns.
            DataList.Add(new RegionModel { name = AppResources.Language_RCentralAfricanRepublic, number = "236" });

        }

        /// <summary>
        /// Declared async void, so a caller cannot await it, and control returns to the caller at
        /// the first await. The two UserSession writes run before that await, so the selection is
        /// already stored when the call returns. If m is null, the first line throws before
        /// UserSession or navigation changes.
        /// </summary>
        public async void SelectDeviceCommand(RegionModel m)
        {
            // Name and number are both copied from the same entry. Entries share numbers, so
            // RegionName is the only stored value that tells apart selections such as the four
            // "44" entries.
            UserSession.RegionName = m.name;
            UserSession.RegionNumber = m.number;
            // End is called only after PopAsync completes. If PopAsync throws, End is skipped.
            // Because the method is async void, the exception is raised on the synchronization
            // context that was current when the method started, and no caller can catch it.
            await App.Navigation.PopAsync();
            End();
        }

    }
}

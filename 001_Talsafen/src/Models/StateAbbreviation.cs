/*
 * Supplies fixed pick lists of U.S. states plus the District of Columbia, and of Canadian
 * provinces and territories; each item keeps a display name and the abbreviation that ToString
 * hands to the server.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talsafen.Models
{
    public class StateAbbreviation
    {
        public StateAbbreviation(string state, string abbreviation)
        {
            State = state;
            Abbreviation = abbreviation;
        }

        public string State { get; set; }
        public string Abbreviation { get; set; }

        // Sent to the server as the abbreviation.
        public override string ToString() => Abbreviation;
    }

    public static class StateList
    {
        /// <summary>
        /// "AK=Alaska" splits on '=' into abbreviation "AK" and name "Alaska"; an entry lacking '='
        /// would throw IndexOutOfRangeException at p[1].
        /// </summary>
        static List<StateAbbreviation> Parse(string list) =>
            list.Split(';').Select(s => s.Split('=')).Select(p => new StateAbbreviation(p[1], p[0])).ToList();

        /// <summary>
        /// Parsed once, on first use of StateList, in the text's order, which runs by full name
        /// (Delaware, District of Columbia, Florida); every caller gets this same list instance.
        /// </summary>
        public static List<StateAbbreviation> States { get; } = Parse(
            "AL=Alabama;AK=Alaska;AZ=Arizona;AR=Arkansas;CA=California;CO=Colorado;CT=Connecticut;DE=Delaware;DC=District of Columbia;" +
            "FL=Florida;GA=Georgia;HI=Hawaii;ID=Idaho;IL=Illinois;IN=Indiana;IA=Iowa;KS=Kansas;KY=Kentucky;LA=Louisiana;ME=Maine;" +
            "MD=Maryland;MA=Massachusetts;MI=Michigan;MN=Minnesota;MS=Mississippi;MO=Missouri;MT=Montana;NE=Nebraska;NV=Nevada;" +
            "NH=New Hampshire;NJ=New Jersey;NM=New Mexico;NY=New York;NC=North Carolina;ND=North Dakota;OH=Ohio;OK=Oklahoma;" +
            "OR=Oregon;PA=Pennsylvania;RI=Rhode Island;SC=South Carolina;SD=South Dakota;TN=Tennessee;TX=Texas;UT=Utah;" +
            "VT=Vermont;VA=Virginia;WA=Washington;WV=West Virginia;WI=Wisconsin;WY=Wyoming");

        public static List<StateAbbreviation> Provinces { get; } = Parse(
            "AB=Alberta;BC=British Columbia;MB=Manitoba;NB=New Brunswick;NL=Newfoundland and Labrador;NT=Northwest Territories;" +
            "NS=Nova Scotia;NU=Nunavut;ON=Ontario;PE=Prince Edward Island;QC=Quebec;SK=Saskatchewan;YT=Yukon");
    }
}

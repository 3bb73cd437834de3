/*
 * Models a sponsor with a tier and a count, where the tier fixes the amounts paid on a loss and on
 * a win.
 */
namespace CockFighter
{
    public class Sponsor
    {
        public int count;
        public Enumerators.SponsorType type;
        public int loseValue;
        public int winValue;

        /// <summary>
        /// Leaves count, loseValue and winValue at zero and type at its default.
        /// </summary>
        public Sponsor()
        {

        }
        /// <summary>
        /// Each tier maps to a lose and a win value, for example Rare gives 500 and 1000; an
        /// unlisted type leaves both at 0.
        /// </summary>
        public Sponsor(Enumerators.SponsorType type,int count)
        {
            this.type = type;
            this.count = count;
            switch (type)
            {
                case Enumerators.SponsorType.Common:
                    loseValue = 25;
                    winValue = 100;
                    break;
                case Enumerators.SponsorType.SemiRare:
                    loseValue = 100;
                    winValue = 500;
                    break;
                case Enumerators.SponsorType.Rare:
                    loseValue = 500;
                    winValue = 1000;
                    break;
                case Enumerators.SponsorType.SuperRare:
                    loseValue = 1000;
                    winValue = 10000;
                    break;
                case Enumerators.SponsorType.UltraRare:
                    loseValue = 10000;
                    winValue = 25000;
                    break;
                default:
                    break;
            }
        }
       
    }

 
}

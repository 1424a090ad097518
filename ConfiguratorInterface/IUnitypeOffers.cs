/*
 * Offers of one type, filtered with a FilterPredicate. Callers get every match as an array, or
 * only the first as a nullable Offer, which is null when nothing matches.
 */
using omg.org.CosTrading;

namespace ConfiguratorInterface
{
    public delegate bool FilterPredicate( Offer filetr );

    public interface IUnitypeOffers
    {
        // возвращает массив офферов
        Offer[] Filter( FilterPredicate condition );

        // возвращает первый попавшийся по условию оффер.
        Offer? FilterOne( FilterPredicate condition );

    }
}

/*
 * Immutable holder of a trading offer type name. Instances come only from Make, since the
 * constructor is private, and TradingHelper reads TypeName to select offers.
 */
using System;

namespace ConfiguratorInterface
{
	public class ThOfferType
	{
        private String _typeName;

		private ThOfferType( String typeName )
        {
            _typeName = typeName;
		}

        public String TypeName
        {
            get{ return _typeName; }
        }

        static public ThOfferType Make( String typeName )
        {
            return new ThOfferType( typeName );
        }
	}
}

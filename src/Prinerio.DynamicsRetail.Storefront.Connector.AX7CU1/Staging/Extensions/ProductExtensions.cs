/*
 * Maps a kit product's composition data to each kit variant id and its components' product ids.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Prinerio.Storefront.Connector.AX7CU1.Staging.Extensions
{
    public static class ProductExtensions
    {
        public static IDictionary<long, IEnumerable<long>> ExtractVariantMap(this Product productKit)
        {
            var compositionInformation = productKit.CompositionInformation;

            // Any missing link in the chain, or an empty map, yields an empty dictionary instead
            // of an exception.
            if (compositionInformation == null || compositionInformation.KitDefinition == null ||
                compositionInformation.KitDefinition.KitVariantToComponentMap == null ||
                !compositionInformation.KitDefinition.KitVariantToComponentMap.Any())
            {
                return new Dictionary<long, IEnumerable<long>>();
            }

            // A duplicate KitVariantId makes ToDictionary throw. Each value is a deferred Select
            // that re-runs whenever it is enumerated, and a null KitComponentKeyList throws
            // ArgumentNullException here.
            return compositionInformation.KitDefinition.KitVariantToComponentMap
                .ToDictionary(k => k.KitVariantId,
                              v =>
                              v.KitComponentKeyList.Select(x => x.DistinctProductId));
        }
    }
}

/*
 * A named group of product record ids within a kit.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductKitGroup
    {
        public string GroupName { get; set; }

        public List<string> RecordIds { get; set; }
    }
}

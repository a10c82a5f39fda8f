/*
 * Drives the connector end to end through Program.Run with a generated app.config, then reads back
 * the JSON documents it stages to check what was written. xUnit builds a new instance for each
 * test, so each test gets its own temporary folder with a copy of channel-database.json, and
 * Dispose deletes that folder. Commands such as published and mark write to that copy, so what
 * they change cannot reach other tests. Staged documents are read from the staging folder by store
 * id, group main and set number, and are deserialized with a JsonNetSerializer. A few tests build
 * the staging steps and repositories directly to check that bad ids and bad configuration are
 * refused.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prinerio.Storefront.Connector.AX7CU1;
using Prinerio.Storefront.Connector.AX7CU1.Staging;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Settings;
using Xunit;

namespace Prinerio.DynamicsRetail.Storefront.Connector.AX7CU1.Tests
{
    /// <summary>
    /// Runs the program's commands on a copy of the sample channel database; set 1 is staged before each test.
    /// </summary>
    public class ConnectorTests : IDisposable
    {
        /// <summary>
        /// Used both as the StoreId app setting and as a folder in the Staged path, so the test
        /// looks where the program writes. It must be numeric, because a channel configuration with
        /// a non-numeric store id is refused.
        /// </summary>
        private const string StoreId = "5637144592";
        /// <summary>
        /// A fresh temporary folder for each test instance. It holds the database copy, app.config
        /// and the staging tree.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly JsonNetSerializer _serializer = new JsonNetSerializer();

        public ConnectorTests()
        {
            // Works on a copy because the published and mark commands write their results back
            // into the database file.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "channel-database.json"), Database);
            // Each test that reads set 1 relies on this stage run having returned exit code 0.
            Assert.Equal(0, Run("stage", "main", "1"));
        }

        private string Database => Path.Combine(_folder, "channel-database.json");

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void StageWritesTheStoreTheCategoryTreePerLanguageAndTheCategoryMedia()
        {
            Assert.Equal("Prinerio Demo Store", Read<StoreDto>(1, "Store/store").Name);
            // Category record ids are staged as strings. The de-de tree lists 10 then 11, and the
            // en-us check below finds 10 as the parent of the second node.
            Assert.Equal(new[] { "10", "11" }, Read<CategoryTreeDto>(1, "Catalog/de-de/categories").Categories.Select(c => c.RecordId));
            Assert.Equal("10", Read<CategoryTreeDto>(1, "Catalog/en-us/categories").Categories[1].ParentCategory);
            // Category media documents are named m_ followed by the category id.
            Assert.Equal("/media/clothing banner.png", Read<EntryMediaDto>(1, "Category/m_10").Media.Single().Url);
        }

        [Fact]
        public void StageWritesTheProductsAndKitsPerLanguageWithTheirListingsAndMedia()
        {
            var product = Read<ProductDto>(1, "Product/de-de/p_1001");
            // A staged product carries its listings as a JSON array of Listing. Here it is the
            // single de-de listing of product 1001 in catalog 200.
            var listing = _serializer.Deserialize<Listing[]>(product.SerializedListings).Single();
            Assert.Equal((1001L, 200L, "de-de"), (listing.ProductId, listing.CatalogId, listing.Locale));
            Assert.Equal(new[] { "1101", "1102" }, product.Variations.Select(v => v.DistinctProductVariantId));
            Assert.Equal("1002", product.Relations.Single().RelatedProductRecordId);
            // Kits are staged as ProductKit/language/pk_id and their media as
            // ProductKitMedia/m_id, while variant media is keyed by the variant id.
            Assert.Equal("en-us", Read<ProductKitDto>(1, "ProductKit/en-us/pk_3001").Language);
            Assert.Equal("/media/set.png", Read<EntryMediaDto>(1, "ProductKitMedia/m_3001").Media.Single().Url);
            Assert.Equal("/media/oxford-white.png", Read<EntryMediaDto>(1, "VariantMedia/m_1102").Media.Single().Url);
        }

        [Fact]
        public void PublishedListingsWhoseProductLeftTheCatalogAreStagedAsDeletions()
        {
            // Records de-de listings of products 1001 and 1004 in catalog 200 as published. 1004
            // is no longer in the catalog, so the next stage reports it as a deletion, while 1001
            // is not.
            Assert.Equal(0, Run("published", "200", "de-de", "1001", "1004"));
            Assert.Equal(0, Run("stage", "main", "2"));

            Assert.Equal("1004", Read<ProductDeletionDto>(2, "ProductDeletion/de-de/pd_1004").RecordId);
            // This test publishes only de-de ids, so the en-us deletion of 1003 comes from a
            // listing that the sample database already records as published.
            Assert.Equal("en-us", Read<ProductDeletionDto>(2, "ProductDeletion/en-us/pd_1003").LanguageId);
            // 1001 is still in the catalog, so no deletion document is written for it.
            Assert.False(File.Exists(Staged(2, "ProductDeletion/de-de/pd_1001")));
        }

        [Fact]
        public void MarkedListingsCarryTheirStatusIntoTheNextStage()
        {
            // mark takes a status, the path of a staged product document and, for Failed, an error
            // message, and stores that status for the document's listing.
            Assert.Equal(0, Run("mark", "Failed", Staged(1, "Product/en-us/p_1001"), "Image too large"));
            Assert.Equal(0, Run("mark", "InProgress", Staged(1, "Product/de-de/p_1001")));
            Assert.Equal(0, Run("mark", "Successful", Staged(1, "Product/en-us/p_1002")));
            // The second stage reads the stored statuses back into each listing, so set 2 shows
            // the marks made above.
            Assert.Equal(0, Run("stage", "main", "2"));

            // Failed keeps its message, while InProgress and Successful are stored with a null
            // message.
            Assert.Equal(("Failed", "Image too large"), Status("en-us/p_1001"));
            Assert.Equal(("InProgress", null), Status("de-de/p_1001"));
            Assert.Equal(("Successful", null), Status("en-us/p_1002"));
        }

        [Fact]
        public void NonNumericStoreCatalogAndProductIdsAreRefused()
        {
            var publishing = new PublishingConfiguration(Database);
            var staging = new FolderStagingRepository(_folder);
            var languages = new LanguageInformation(new[] { "en-us" });
            // The non-numeric StoreId in this context is what the two staging steps below are
            // expected to refuse.
            var context = new ImportContext { StoreId = "store", Group = "main", NextSet = 3 };
            // Built with the numeric StoreId, so that in each StorePublishedIds call below only
            // the catalog id or the product id is bad.
            var listings = new ProductListingRepository(publishing, new ChannelConfiguration(StoreId), _serializer);

            // Execute gets null as its second argument. The exception must come from the context's
            // store id.
            Assert.Throws<InvalidDataException>(() => new ChannelStagingStep(publishing, staging, _serializer, languages, new CommerceRuntimeFactory(Configuration())).Execute(context, null));
            Assert.Throws<InvalidDataException>(() => new CatalogStagingStep(publishing, staging, _serializer, languages).Execute(context, null));
            // Here the channel configuration's own store id is bad, so the constructor itself
            // throws.
            Assert.Throws<InvalidDataException>(() => new ProductListingRepository(publishing, new ChannelConfiguration("store"), _serializer));
            Assert.Throws<InvalidDataException>(() => listings.StorePublishedIds("catalog", "en-us", new[] { "1001" }));
            Assert.Throws<InvalidDataException>(() => listings.StorePublishedIds("200", "en-us", new[] { "product" }));
        }

        [Fact]
        public void MissingRuntimeSectionOrChannelDatabaseConnectionStringIsRefused()
        {
            // withSection false leaves out both the section declaration and the commerceRuntime
            // element. withConnectionString false leaves out the StorageLookupDatabase entry.
            Assert.Throws<ArgumentException>(() => new CommerceRuntimeFactory(Configuration(withSection: false)));
            Assert.Throws<ArgumentException>(() => new CommerceRuntimeFactory(Configuration(withConnectionString: false)));
        }

        [Fact]
        public void ProductAndKitNamesComeFromTheProductNamePropertyElseFromTheProduct()
        {
            // The same product gets a different name in each language, which only a per-language
            // ProductName property can give. Otherwise the product's own name is used.
            Assert.Equal("Canvas belt, brown", Read<ProductDto>(1, "Product/en-us/p_1002").ProductName);
            Assert.Equal("Canvas belt", Read<ProductDto>(1, "Product/de-de/p_1002").ProductName);
            Assert.Equal("Shirt & belt set", Read<ProductKitDto>(1, "ProductKit/en-us/pk_3001").ProductKitName);
            Assert.Equal("Shirt and belt set", Read<ProductKitDto>(1, "ProductKit/de-de/pk_3001").ProductKitName);
        }

        [Fact]
        public void CategoryIdIsThePrimaryCategoryElseTheFirst()
        {
            // The sample data covers both cases: a product whose primary category is used, and a
            // product that falls back to the first entry of its CategoryIds.
            Assert.Equal("11", Read<ProductDto>(1, "Product/en-us/p_1001").CategoryId);
            Assert.Equal("10", Read<ProductDto>(1, "Product/en-us/p_1002").CategoryId);
        }

        [Fact]
        public void CategoryNamesAreTranslatedElseTheCategoryName()
        {
            // Each name comes from the category's translation for the tree's language, or else
            // from the category's Name.
            Assert.Equal(new[] { "Apparel", "Shirts" }, Read<CategoryTreeDto>(1, "Catalog/en-us/categories").Categories.Select(c => c.Name));
            Assert.Equal(new[] { "Kleidung", "Hemden" }, Read<CategoryTreeDto>(1, "Catalog/de-de/categories").Categories.Select(c => c.Name));
        }

        [Fact]
        public void CategoryAttributesKeepTheirValueAndTypeAndMediaLocationsBecomeImageUrls()
        {
            // Dates must stay strings. With Json.NET's default date parsing, the offset timestamp
            // would become a DateTime, and the string cast below would not return the text as
            // staged.
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            var tree = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(Staged(1, "Catalog/en-us/categories")), settings);
            // These are the properties of the first en-us category, Apparel, in the order its
            // attributes are stored.
            var properties = tree["Categories"][0]["Properties"];

            // Values are compared as text, one per stored attribute type. The media location's
            // value is its URL.
            Assert.Equal(
                "4.5|2026-03-01T00:00:00+01:00|4.25|3|Dress well|True|/media/clothing-banner.png",
                string.Join("|", properties.Select(p => (string)p["Value"])));
            // PropertyType is read as an integer and cast, so the staged JSON holds the enum as a
            // number. The boolean and media location attributes come out as TrueFalse and
            // ImageUrl.
            Assert.Equal(
                new[] { PropertyType.Currency, PropertyType.DateTime, PropertyType.Decimal, PropertyType.Integer, PropertyType.Text, PropertyType.TrueFalse, PropertyType.ImageUrl },
                properties.Select(p => (PropertyType)(int)p["PropertyType"]));
        }

        [Fact]
        public void MediaWithTheSameUrlInOtherCaseIsStagedOnce()
        {
            // The sample product holds this image under URLs that differ only in case, and a
            // single entry is staged for them.
            Assert.Equal("/media/oxford.png", Read<EntryMediaDto>(1, "ProductMedia/m_1001").Media.Single().Url);
        }

        [Fact]
        public void KitsKeepTheirGroupsAndVariantToComponentMap()
        {
            var kit = Read<ProductKitDto>(1, "ProductKit/en-us/pk_3001");

            Assert.Equal(new[] { "0:1101,1102", "1:1002" }, kit.ProductKitGroups.Select(g => g.GroupName + ":" + string.Join(",", g.RecordIds)));
            // The map is keyed by kit variant id. Kit variant 3102 maps to components 1102 and
            // 1002, in the order of its component keys.
            Assert.Equal(new long[] { 1102, 1002 }, kit.ProductKitToVariationMap[3102]);
        }

        private int Run(params string[] args)
        {
            // Each run writes and reopens app.config, so the settings always point at this test's
            // own folder.
            return Program.Run(Configuration(), args);
        }

        private string Staged(int set, string document)
        {
            // Mirrors where the program writes: the staging folder, then store, group, set number
            // and the document name plus .json.
            return Path.Combine(_folder, "staging", StoreId, "main", set.ToString(), document + ".json");
        }

        private T Read<T>(int set, string document)
        {
            return _serializer.Deserialize<T>(File.ReadAllText(Staged(set, document)));
        }

        private (string, string) Status(string product)
        {
            // Reads set 2, so it works only after a second stage. It expects exactly one listing
            // per product document.
            var listing = _serializer.Deserialize<Listing[]>(Read<ProductDto>(2, "Product/" + product).SerializedListings).Single();
            return (listing.Status, listing.StatusMessage);
        }

        /// <summary>
        /// The two flags drop the runtime section or the database connection string, so that the
        /// refusal tests can build a configuration without them.
        /// </summary>
        private System.Configuration.Configuration Configuration(bool withSection = true, bool withConnectionString = true)
        {
            var path = Path.Combine(_folder, "app.config");
            // The connection string is the path of the database copy, which the runtime opens as
            // JSON. Languages lists en-us and de-de, the two languages the staged documents above
            // are read in.
            File.WriteAllText(path, $@"<configuration>
  <configSections>
    {(withSection ? @"<section name=""commerceRuntime"" type=""Microsoft.Dynamics.Commerce.Runtime.Configuration.CommerceRuntimeSection, Microsoft.Dynamics.Commerce.Runtime"" />" : "")}
  </configSections>
  {(withSection ? "<commerceRuntime />" : "")}
  <connectionStrings>
    {(withConnectionString ? $@"<add name=""StorageLookupDatabase"" connectionString=""{Database}"" />" : "")}
  </connectionStrings>
  <appSettings>
    <add key=""StoreId"" value=""{StoreId}"" />
    <add key=""Languages"" value=""en-us,de-de"" />
    <add key=""StagingFolder"" value=""{Path.Combine(_folder, "staging")}"" />
  </appSettings>
</configuration>");
            // The mapped file is read instead of the test host's own configuration file.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }
    }
}

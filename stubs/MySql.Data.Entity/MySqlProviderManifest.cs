// Stand-in for the MySql.Data.Entity package (the EF6 MySQL provider), which is not served.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MySql.Data.Entity
{
    public class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public const string Token = "5.7";

        /// <summary>
        /// Only five store types are declared here. The real MySQL manifest also lists types such
        /// as tinyint, bigint, char, double and blob.
        /// </summary>
        private const string Manifest =
@"<ProviderManifest Namespace=""MySql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""decimal"" PrimitiveTypeKind=""Decimal"">
      <FacetDescriptions>
        <Precision Minimum=""1"" Maximum=""65"" DefaultValue=""18"" Constant=""false"" />
        <Scale Minimum=""0"" Maximum=""30"" DefaultValue=""2"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""varchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""65535"" DefaultValue=""255"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""longtext"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""2147483647"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""datetime"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""0"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        public MySqlProviderManifest()
            : base(XmlReader.Create(new StringReader(Manifest)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            PrimitiveType edmType = StoreTypeNameToEdmPrimitiveType[storeType.EdmType.Name];
            switch (edmType.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(edmType, Facet(storeType, "Precision", (byte)18), Facet(storeType, "Scale", (byte)2));
                case PrimitiveTypeKind.String:
                    return storeType.EdmType.Name == "varchar"
                        ? TypeUsage.CreateStringTypeUsage(edmType, true, false, Facet(storeType, "MaxLength", 255))
                        : TypeUsage.CreateStringTypeUsage(edmType, true, false);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edmType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            switch (((PrimitiveType)edmType.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int"]);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["decimal"], Facet(edmType, "Precision", (byte)18), Facet(edmType, "Scale", (byte)2));
                case PrimitiveTypeKind.String:
                    return Facet(edmType, "MaxLength", 0) > 0
                        ? TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, Facet(edmType, "MaxLength", 0))
                        : TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["longtext"], true, false);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["datetime"]);
                default:
                    // Kinds such as Boolean, Int64 and Double throw here, while the real provider
                    // maps them to MySQL types.
                    throw new NotSupportedException("No MySQL type for " + edmType.EdmType.Name);
            }
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every request throws here. The real manifest answers store-schema definition and
            // mapping requests with XML readers.
            throw new NotSupportedException(informationType);
        }

        private static T Facet<T>(TypeUsage type, string name, T fallback)
        {
            Facet facet;
            return type.Facets.TryGetValue(name, false, out facet) && !facet.IsUnbounded && facet.Value != null ? (T)facet.Value : fallback;
        }
    }
}

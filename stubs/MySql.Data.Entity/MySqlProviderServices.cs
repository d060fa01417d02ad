// Stand-in for the MySql.Data.Entity package (the EF6 MySQL provider), which is not served.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    public class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Fixed here; the real provider derives the token from the server version.
            return MySqlProviderManifest.Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbQueryCommandTree query = commandTree as DbQueryCommandTree;
            if (query == null)
            {
                // Unlike the real provider, insert, update and delete trees throw here.
                throw new NotSupportedException("Only queries are supported: " + commandTree.CommandTreeKind);
            }
            MySqlCommand command = new MySqlCommand(SqlGenerator.Generate(query));
            foreach (var parameter in query.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key });
            }
            return CreateCommandDefinition(command);
        }
    }
}

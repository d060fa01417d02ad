// Stand-in for the MySql.Data.Entity package (the EF6 MySQL provider), which is not served.
using System.Data.Entity;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    public class MySqlEFConfiguration : DbConfiguration
    {
        public MySqlEFConfiguration()
        {
            SetProviderFactory("MySql.Data.MySqlClient", MySqlClientFactory.Instance);
            SetProviderServices("MySql.Data.MySqlClient", MySqlProviderServices.Instance);
        }
    }
}

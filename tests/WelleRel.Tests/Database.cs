/*
 * Rebuilds the test data before the tests in the "Database" collection run. The constructor opens
 * the connection string named SIMSDBContext, clears ten tables, and runs one batch that inserts
 * the fixed Seed rows plus twenty generated supplies. The collection definition at the bottom
 * makes xUnit share a single Database instance across every class marked [Collection("Database")].
 * So the data is reset once for the whole collection rather than once per test, and no test in it
 * should rely on changes another test makes.
 */
using System.Configuration;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

namespace WelleRel.Tests
{
    // Seeds the test database (made anew by scripts/test.sh) with the rows that the job tests read.
    public class Database
    {
        /// <summary>
        /// Fixture rows the job tests depend on. Requests 1 to 5 are approved, while 6 and 7 are
        /// pending with no issuer, and only request 1 has a requests_signatories row. The last
        /// offices column holds another office's id, so CCS points to OVPAA and BC1 to OVPBSC. User
        /// 3 belongs to RECORDS, which has no offices row. The SN-001 stock cards have ids that do
        /// not follow their created_at times: by creation the order is 4, 3, 1, 2, so sorting by
        /// creation and by id give different results.
        /// </summary>
        private const string Seed = @"
INSERT INTO Units VALUES (1, 'piece', 'pc');
INSERT INTO supplies VALUES (1, 'SN-001', 'Bond paper', 1, 10), (2, 'SN-002', 'Ballpen', 1, 10);
INSERT INTO offices VALUES
 (1, 'OVPAA', 'Office of the Vice President for Academic Affairs', 'Vera Vice', 'Vice President', NULL),
 (2, 'CCS', 'College of Computer Studies', 'Dean Dela Cruz', 'Dean', 1),
 (3, 'OP', 'Office of the President', 'Pedro President', 'President', NULL),
 (4, 'AOP', 'Administrative Office of the President', 'Andrea Admin', 'Chief Administrative Officer', 3),
 (5, 'OVPBSC', 'Office of the Vice President for Branches and Satellite Campuses', 'Bruno Branch', 'Vice President', NULL),
 (6, 'BC1', 'Branch Campus One', 'Cora Campus', 'Campus Director', 5),
 (7, 'PSMO', 'Procurement and Supply Management Office', 'Carl Certifier', 'Director', 8),
 (8, 'OVPAF', 'Office of the Vice President for Administration', 'Alma Approver', 'Vice President for Administration', NULL);
INSERT INTO users VALUES (1, 'Issuer', 'Ivan', 'Supply Officer', 'PSMO'), (2, 'Processor', 'Paula', 'Supply Officer III', 'PSMO'),
 (3, 'Nobody', 'Nora', 'Clerk', 'RECORDS');
INSERT INTO requests (id, local, office_id, issued_by, purpose, status, approved_at, created_at) VALUES
 (1, 'RIS-0001', 2, 1, 'Office use', 'approved', '2026-03-02', '2026-03-01'),
 (2, 'RIS-0002', 2, 1, 'Office use', 'approved', '2026-03-02', '2026-03-01'),
 (3, 'RIS-0003', 3, 1, 'Office use', 'approved', '2026-03-02', '2026-03-01'),
 (4, 'RIS-0004', 6, 1, 'Campus use', 'approved', '2026-03-02', '2026-03-01'),
 (5, 'RIS-0005', 2, 1, 'Laboratory use', 'approved', '2026-03-02', '2026-03-01'),
 (6, 'RIS-0006', 2, NULL, 'Office use', 'pending', NULL, '2026-03-01'),
 (7, 'RIS-0007', 2, NULL, 'Office use', 'pending', NULL, '2026-03-01');
INSERT INTO requests_supplies (supply_id, request_id, quantity_requested, quantity_issued) VALUES
 (1, 1, 7, 7), (2, 1, 12, 12), (1, 2, 3, 3), (1, 3, 3, 3), (1, 4, 3, 3), (2, 7, 5, NULL);
INSERT INTO requests_signatories VALUES ('1', 1, 'Rita Requestor', 'Secretary', 'Aaron Approver', 'Department Head');
INSERT INTO stockcards (id, date, supply_id, reference, organization, received_quantity, received_cost, total_received_cost,
 issued_quantity, issued_cost, total_issued_cost, balance_quantity, balance_cost, total_balance_cost, created_at) VALUES
 (1, '2026-03-05', 1, 'RIS-0001', 'College of Computer Studies', 0, NULL, NULL, 7, 10.00, 70.00, 93, 10.00, 930.00, '2026-03-05 09:00'),
 (2, '2026-03-06', 1, 'RIS-0002', 'College of Computer Studies', 0, NULL, NULL, 3, 10.00, 30.00, 90, 10.00, 900.00, '2026-03-06 09:00'),
 (3, '2026-03-01', 1, 'PO-0001', 'Acme Supplies', 100, 10.00, 1000.00, 0, NULL, NULL, 100, 10.00, 1000.00, '2026-03-01 09:00'),
 (4, '2026-02-10', 1, 'RIS-0099', 'College of Computer Studies', 0, NULL, NULL, 1, 10.00, 10.00, 0, 10.00, 0.00, '2026-02-10 09:00'),
 (5, '2026-03-05', 2, 'RIS-0001', 'College of Computer Studies', 0, NULL, NULL, 12, 5.50, 66.00, 38, 5.50, 209.00, '2026-03-05 09:00');
INSERT INTO adjustments_header VALUES (1, 'ADJ-0001', 'RIS-0001', 'Damaged in storage', 'Water leak', 'deduct', 2, '2026-03-10'),
 (2, 'ADJ-0002', 'RIS-0002', 'Miscount', 'Recount', 'add', 3, '2026-03-11');
INSERT INTO adjustments_details VALUES (1, 1, 1, 2, 10.00, 20.00), (2, 1, 2, 4, 5.50, 22.00);";

        public Database()
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["SIMSDBContext"].ConnectionString))
            {
                connection.Open();
                // Every table the seed writes to, cleared in this order before anything is
                // inserted.
                string[] tables = { "Units", "supplies", "offices", "users", "requests", "requests_supplies", "requests_signatories", "stockcards", "adjustments_header", "adjustments_details" };
                // Ids 101 to 120 stay clear of the seeded supplies 1 and 2.
                var twenty = Enumerable.Range(101, 20);
                // Adds supplies SN-101 to SN-120 and puts all twenty on request 5. It also puts
                // the first fifteen (101 to 115) on request 6, each with quantity 1 and no issued
                // quantity.
                string twentyItems = "INSERT INTO supplies VALUES " + string.Join(", ", twenty.Select(i => "(" + i + ", 'SN-" + i + "', 'Item " + i + "', 1, 10)"))
                    + "; INSERT INTO requests_supplies (supply_id, request_id, quantity_requested) VALUES " + string.Join(", ", twenty.Select(i => "(" + i + ", 5, 1)"))
                    + ", " + string.Join(", ", twenty.Take(15).Select(i => "(" + i + ", 6, 1)")) + ";";
                // The deletes, the Seed rows and the generated rows go to the server as one
                // multi-statement command, emptying and refilling the tables in a single round
                // trip. A failing statement makes ExecuteNonQuery throw, so the fixture is never
                // created.
                new MySqlCommand(string.Concat(tables.Select(t => "DELETE FROM " + t + ";")) + Seed + twentyItems, connection).ExecuteNonQuery();
            }
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<Database>
    {
    }
}

using System.Data;

namespace Common
{
    public class TableColumn
    {
        public string ColumnName { get; set; }

        public SqlDbType DbType { get; set; }

        /// <summary>
        /// The length in brackets after the type, as in varchar(255); 0 for a type that takes none.
        /// </summary>
        public int Size { get; set; }
    }
}

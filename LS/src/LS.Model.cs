using System.Data;

namespace LS.Model
{
    /// <summary>
    /// The result of a write or a count. strException is null on success; otherwise it holds the
    /// message for the user.
    /// </summary>
    public class transitinfo
    {
        public string strException { get; set; }
        public string strFail { get; set; }
        public string strTable { get; set; }
        public int rowsnum { get; set; }
        public int rowscount { get; set; }
        public int columnscount { get; set; }
        public int columnsnum { get; set; }
    }

    /// <summary>
    /// The result of a query: ds stays null until a query succeeds.
    /// </summary>
    public class datasetinfo
    {
        public DataSet ds { get; set; }
        public string strException { get; set; }
        public int dsrowscount { get; set; }
        public string strstaffnum { get; set; }
    }

    /// <summary>
    /// One page of a list: nPageStart rows are skipped; nException is above 0 when the paging
    /// asked for can't be given.
    /// </summary>
    public class allowpaging
    {
        public int nPageStart { get; set; }
        public int nException { get; set; }
    }
}

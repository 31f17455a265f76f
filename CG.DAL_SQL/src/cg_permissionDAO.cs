/*
 * Declares cg_permissionDAO, which has no members.
 */
using System.Data.SqlClient;
using LS.Model;

namespace CG.DAL_SQL
{
    public class cg_permissionDAO
    {
    }
}

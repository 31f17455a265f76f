/*
 * Reads rows of kh_evaluationset by cycle, by lock state, or by both. Each method is one
 * parameterized query run through ls_command, which gets a place tag and a message for the caller.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 考核周期表 kh_evaluationset 的查询：周期的设置（锁定状态、范围、机构评价比例）。
    /// </summary>
    public class kh_evaluationsetDAO
    {
        //按考核周期查询设置
        public datasetinfo selectevaluationdate(string strEvaluationdate)
        {
            return ls_command.Query("kh_evaluationsetDAO.cs selectevaluationdate", "查询绩效考核状态异常。",
                "select * from [kh_evaluationset] where evaluationdate=@evaluationdate", "@evaluationdate", strEvaluationdate);
        }

        //按锁定状态查询考核周期列表
        public datasetinfo selectevaluationdate_y(string strLock)
        {
            // distinct collapses several setting rows of the same cycle into one entry, and
            // ascending order lists the earliest cycle first.
            return ls_command.Query("kh_evaluationsetDAO.cs selectevaluationdate_y", "查询绩效考核年度列表异常。",
                "select distinct evaluationdate from [kh_evaluationset] where lock=@lock order by evaluationdate", "@lock", strLock);
        }

        //按考核周期和锁定状态查询
        public datasetinfo selectevaluationdate_year(string strEvaluationdate, string strLock)
        {
            // Both conditions must match, so an empty result means either the cycle has no setting
            // row or its rows are in another lock state.
            return ls_command.Query("kh_evaluationsetDAO.cs selectevaluationdate_year", "查询考核周期异常。",
                "select * from [kh_evaluationset] where evaluationdate=@evaluationdate and lock=@lock", "@evaluationdate", strEvaluationdate, "@lock", strLock);
        }
    }
}

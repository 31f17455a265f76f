/*
 * Reads, updates and inserts work summaries keyed by staff id and cycle. ins does not check for an
 * existing row, and updateSummary changes nothing when none exists, so a caller reads with
 * selectList first to choose between them.
 */
using LS.Model;
using LS.DAL_SQL;

namespace KH.DAL_SQL
{
    /// <summary>
    /// 工作总结表 kh_staffsummary：每人每个考核周期一份总结。
    /// </summary>
    public class kh_summaryDAO
    {
        //按人员编号和考核周期查询总结
        public datasetinfo selectList(string strStaffid, string strEvaluationdate)
        {
            return ls_command.Query("kh_summaryDAO.cs selectList", "查询工作总结异常。",
                "select * from kh_staffsummary where [staffid]=@staffid and [evaluationdate]=@evaluationdate", "@staffid", strStaffid, "@evaluationdate", strEvaluationdate);
        }

        //修改总结内容和附件（姓名不变）
        public transitinfo updateSummary(string strEvaluationdate, string strContent, string strStaffid, string strAttachment)
        {
            // Affects every row for that person and cycle, so duplicates from repeated ins calls
            // all receive the same content.
            return ls_command.Execute("kh_summaryDAO.cs updateSummary", "修改工作总结异常。", false,
                "update kh_staffsummary set [content]=@content,[attachment]=@attachment where [staffid]=@staffid and [evaluationdate]=@evaluationdate",
                "@content", strContent, "@attachment", strAttachment, "@staffid", strStaffid, "@evaluationdate", strEvaluationdate);
        }

        //添加总结
        public transitinfo ins(string strEvaluationdate, string strContent, string strStaffid, string strStaffname, string strAttachment)
        {
            // [staffname] is written only here; updateSummary leaves it as first stored.
            return ls_command.Execute("kh_summaryDAO.cs ins", "添加工作总结异常。", false,
                "insert into kh_staffsummary([evaluationdate],[staffid],[staffname],[content],[attachment]) values(@evaluationdate,@staffid,@staffname,@content,@attachment)",
                "@evaluationdate", strEvaluationdate, "@staffid", strStaffid, "@staffname", strStaffname, "@content", strContent, "@attachment", strAttachment);
        }
    }
}

/*
 * Renders a proof problem, an ordered list of Statement objects filled through Add, as a
 * two-column Statement/Reason HTML table. ToHTML walks the list once and writes each statement
 * with its step number. In step-by-step mode each row also gets its reason, the numbers of any
 * statements it relies on and an optional help link. Otherwise one tall cell beside all rows holds
 * an upgrade prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prover;
using System.Globalization;

namespace Solver
{
    // A proof problem is a stereotypal ProbStep
    public class ProofProbStep : ProbStep
    {
        /// <summary>
        /// List order is row order in the table; the number shown comes from each statement's step,
        /// not its position here.
        /// </summary>
        public List<Statement> Statements = new List<Statement>();

        public ProofProbStep()
            : base("", "")
        {            
        }

        public void Add(Statement s)
        {
            Statements.Add(s);
        }

        public override string ToHTML(CultureInfo ci, bool stepbystep)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<div class='StatementReasonDiv'>");
            sb.Append("<table border='0' cellpadding='10' cellspacing='0' class='StatementReasonTable'>");

            // header
            sb.Append("<tr>");
            sb.Append("<td class='StatementHeader'>Statement</td>");
            sb.Append("<td class='ReasonHeader'>Reason</td>");
            sb.Append("</tr>");

            for (int i=0;i<Statements.Count();i++)
            {
                Statement s = Statements[i];
                
                // Rows at even indices get the AlternatingRow class, starting with the first row
                // (index 0).
                sb.Append("<tr" + ((i % 2 == 0) ? " class='AlternatingRow'>" : ">"));

                sb.Append("<td class='StatementCell'>");
                sb.Append( (s.step + ". " + s.StmExplanation.ToHTML(ci, false)) );
                sb.Append("</td>");
                if (stepbystep)
                {
                    sb.Append("<td class='ReasonCell'>");
                    sb.Append(s.Reason.desc.ToHTML(ci, false));

                    // The cited statement numbers are shown in bold parentheses only when this
                    // statement relies on earlier ones.
                    if(s.allStatments.Any())
                    {
                        sb.Append(" <math><mfenced open=\"(\" closed=\")\"><mtext mathvariant=bold>");
                        sb.Append(s.ProblemNumbersUsed);
                        sb.Append("</mtext></mfenced></math>");
                    }

                    // The explanation HTML is URI-escaped so that its quotes and markup can sit
                    // inside the JavaScript string literal of the onclick attribute.
                    if (s.Reason.expl != null)
                        sb.Append("<a href='javascript:void(0);' onclick='showExplanation(\"" + Uri.EscapeDataString(s.Reason.expl.ToHTML(ci, true)) + "\")'><img src='./Images/help.png' border='0'/></a>");
                }
                else if (i == 0) 
                {
                    // Only the first row opens this cell. Its rowspan equals the statement count,
                    // so one cell covers the whole Reason column; with three statements it spans
                    // three rows.
                    sb.Append("<td rowspan='" + Statements.Count() + "' class='ReasonCell'>");
                    sb.Append("<div class='ViewStepsBlur'><div class='RoundBoxBackViewSteps'>Over <strong><span id='total'></span></strong> problems solved!<br /><div id='upgrademsg'>Upgrade now for step-by-step&nbsp;solutions:</div><br /><div id='viewstepsbutton' class='DefaultButton'>View Steps</div></div></div>");
                }
                sb.Append("</td>");

                sb.Append("</tr>");
            }

            sb.Append("</table>");
            sb.Append("</div>");

            return sb.ToString();
        }

        public override string ToString()
        {
            return "ProofProbStep:" + Statements.Count;
        }
    }
}

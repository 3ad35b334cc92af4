namespace ObleNix.CustomReports.View.ReportFilterSettings
{
    /// <summary>
    /// Запросы отчета «Таблица 3: Сведения о работниках учреждения» (ReportHandlers.Report_table_2):
    /// строки table_2 за год {0} по субъекту {1} (все записи Ter с тем же кодом), сгруппированные по
    /// категориям должностей. Каждый запрос возвращает 13 чисел: всего, высшее, среднее, специальное
    /// образование, четыре возрастные группы, три класса, средняя зарплата прошлого и текущего года.
    /// </summary>
    public class ReportFilterSqlCollection
    {
        private static readonly ReportFilterSqlCollection value = new ReportFilterSqlCollection();

        private const string Columns =
            "IFNULL(sum(t.nVsego),0), IFNULL(sum(t.nVysh),0), IFNULL(sum(t.nSrObr),0), IFNULL(sum(t.nSpecObr),0), " +
            "IFNULL(sum(t.nVgr1),0), IFNULL(sum(t.nVgr2),0), IFNULL(sum(t.nVgr3),0), IFNULL(sum(t.nVgr4),0), " +
            "IFNULL(sum(t.nClass1),0), IFNULL(sum(t.nClass2),0), IFNULL(sum(t.nClass3),0), " +
            "IFNULL(sum(t.SalaryLastYear),0), IFNULL(sum(t.SalaryCurrentYear),0)";

        private const string Rows =
            " left join table_2 t on t.nKat = k2.id and t.nYear = {0}" +
            " and t.ter in (select id from Ter where cod = (select cod from Ter where id = '{1}'))";

        public static ReportFilterSqlCollection GetValue()
        {
            return value;
        }

        /// <summary>Таблица 0.0: по одной строке на категорию должностей.</summary>
        public string Report_table_2_SQLQueryTable0(int year, string subjectCode)
        {
            return string.Format("select " + Columns + " from KatDolg k left join KatDolgTable2 k2 on k2.id_KatDolg = k.id" + Rows +
                                 " where k.Year = {0} group by k.id order by k.cod", year, (subjectCode ?? "").Replace("'", "''"));
        }

        /// <summary>Таблица 0.0.1: должности первой категории (код 1).</summary>
        public string Report_table_2_SQLQueryTable0X1()
        {
            return ByCategory("1");
        }

        /// <summary>Таблица 0.0.2: должности второй категории (код 2).</summary>
        public string Report_table_2_SQLQueryTable0X2()
        {
            return ByCategory("2");
        }

        /// <summary>Таблица 0.0.3: итог по всем должностям.</summary>
        public string Report_table_2_SQLQueryTable0X3()
        {
            return "select " + Columns + " from KatDolgTable2 k2" + Rows + " where k2.Year = {0}";
        }

        private static string ByCategory(string cod)
        {
            return "select " + Columns + " from KatDolgTable2 k2 join KatDolg k on k.id = k2.id_KatDolg and k.cod = '" + cod + "'" + Rows +
                   " where k2.Year = {0} group by k2.id order by k2.cod";
        }
    }
}

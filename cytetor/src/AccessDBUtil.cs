/*
 * Stores crawler keyword settings and matched-link records in an Access file, Data.mdb, through
 * OleDb, and opens and closes a connection inside each call. The settings table is read, added to,
 * updated, deleted from by Id, or wholly replaced by FlushSetting. Matched records are written by
 * WriteRecord and handed out one unsent row at a time by ReadRecord. A consumer must pass the Id
 * from ReadRecord to SetSentFlag before ReadRecord will return the next row. Only GetBoolFlag,
 * GetStringFrDB, SetSentFlag, GetSetting and FlushSetting take lockN; the other methods run
 * without it.
 */
using System;
using System.Data.OleDb;
using System.Data;
using WebCrawler;
using System.Collections.Generic;

namespace cytetor
{
    public class AccessDBUtil
    {
        /// <summary>
        /// Reads the first column of the first row whose updataID matches ID under LIKE, so
        /// wildcard characters in ID widen the match. When no row matches, Rows[0] throws and the
        /// exception leaves the method; it does not return false.
        /// </summary>
        private bool GetBoolFlag(string sheetName, string flagName, string ID)
        {

            lock (lockN)
            {
                bool result = false;
                OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
                myConn.Open();
                OleDbDataAdapter myComm = new OleDbDataAdapter("select " + flagName + " from " + sheetName + " WHERE updataID like ?", myConn);
                myComm.SelectCommand.Parameters.AddWithValue("@ID", ID ?? "");
                OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm);
                // Closing before Fill does not break the query, because a DataAdapter opens a
                // closed connection itself for the fill and closes it again afterwards.
                myConn.Close();
                DataSet ds0 = new DataSet();
                myComm.Fill(ds0, sheetName);
                string str = ds0.Tables[sheetName].Rows[0][0].ToString();

                // Only the exact text "False" yields false. For example, "True" gives true, and so
                // does a DBNull cell, because it converts to "".
                if (str == "False")
                {
                    result = false;
                }
                else
                {
                    result = true;
                }

                return result;
             }
        }

        /// <summary>
        /// Uses the same LIKE lookup on updataID as GetBoolFlag but returns the cell text as is, so
        /// a DBNull cell comes back as "". When no row matches, Rows[0] throws here as well.
        /// </summary>
        private string GetStringFrDB(string sheetName, string name, string ID)
        {
            lock (lockN)
            {
                OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
                myConn.Open();
                OleDbDataAdapter myComm = new OleDbDataAdapter("select " + name + " from " + sheetName + " WHERE updataID like ?", myConn);
                myComm.SelectCommand.Parameters.AddWithValue("@ID", ID ?? "");
                OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm);
                myConn.Close();
                DataSet ds0 = new DataSet();
                myComm.Fill(ds0, sheetName);
                string str = ds0.Tables[sheetName].Rows[0][0].ToString();

                if (str == null)
                {
                    str = "";
                }

                return str;
             }
        }

        /// <summary>
        /// 置已发送标志
        /// </summary>
        /// <param name="Id">匹配记录的ID</param>
        public void SetSentFlag(int Id)
        {
            lock (lockN)
            {
                string cmdstr;
                OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
                try
                {
                    myConn.Open();

                    // The table name is written literally and has the same text as
                    // MATCHING_SHEET_NAME, so renaming one requires changing the other. Setting
                    // BeSent to '1' removes the row from ReadRecord's BeSent like '0' filter,
                    // which is how the reader advances.
                    cmdstr = "UPDATE 匹配记录 SET BeSent = '1' WHERE 编号 =" + Id.ToString();
                    OleDbCommand myComm = new OleDbCommand(cmdstr, myConn);
                    myComm.ExecuteNonQuery();
                }
                finally
                {
                    myConn.Close();
                }
            }
        }

        /// <summary>
        /// 读取设置的关键字
        /// </summary>
        /// <returns></returns>
        public List<MainForm.EditContent> GetSetting()
        {
            lock (lockN)
            {
                // Returns an empty list when the table has no rows, and null when any step fails,
                // including an Id cell that int.Parse cannot read. Callers must therefore check
                // for null before iterating.
                List<MainForm.EditContent> list = new List<MainForm.EditContent>();
                OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
                try
                {
                    myConn.Open();
                    OleDbDataAdapter myComm = new OleDbDataAdapter("select * from " + SETTINGS_SHEET_NAME, myConn);
                    OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm);


                    // Brackets make the builder quote column names such as Url in any command it
                    // generates.
                    cb.QuotePrefix = "[";
                    cb.QuoteSuffix = "]";


                    DataSet ds0 = new DataSet();
                    myComm.Fill(ds0, SETTINGS_SHEET_NAME);

                    // The DataSet is already filled at this point, so the rows are read from
                    // memory after the connection has closed.
                    myConn.Close();


                    foreach (DataRow dr in ds0.Tables[SETTINGS_SHEET_NAME].Rows)
                    {
                        MainForm.EditContent e = new MainForm.EditContent();
                        e.Id = int.Parse(dr["Id"].ToString());
                        e.Url = dr["Url"].ToString();
                        e.KeyWords = dr["Keywords"].ToString();
                        list.Add(e);
                    }

                    return list;
                }
                catch
                {
                    myConn.Close();
                    list = null;
                    return list;
                }

            }
        }

        /// <summary>
        /// 根据Id删除设置表的一行
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteSettingItem(int id)
        {
            OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
            try
            {
                myConn.Open();
                // Id is compared as text. For example, id 7 produces WHERE Id like'7'. The method
                // returns the number of rows removed, or 0 when nothing matched or the command
                // failed.
                string cmdstr = "DELETE FROM " + SETTINGS_SHEET_NAME + " WHERE Id like'" + id + "'";
                OleDbCommand myComm = new OleDbCommand(cmdstr, myConn);
                return myComm.ExecuteNonQuery();
            }
            catch
            {
                return 0;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 添加一个设置表的一行
        /// </summary>
        /// <param name="editContent"></param>
        /// <returns></returns>
        public int AddSettingItem(ref MainForm.EditContent editContent)
        {
            OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
            try
            {
                myConn.Open();
                // A null Url or KeyWords is stored as "", and the lookup below uses the same
                // substitution, so the newly inserted row can still be found.
                string cmdstr = "INSERT INTO " + SETTINGS_SHEET_NAME + "([Url],[Keywords]) VALUES(?,?)";

                OleDbCommand myComm = new OleDbCommand(cmdstr, myConn);
                myComm.Parameters.AddWithValue("@Url", editContent.Url ?? "");
                myComm.Parameters.AddWithValue("@Keywords", editContent.KeyWords ?? "");
                int count = myComm.ExecuteNonQuery();
                // When the insert affects no rows, editContent.Id is left untouched and 0 is
                // returned.
                if (count <= 0)
                {
                    return 0;
                }

                // The new Id is found by searching again for the same Url and Keywords. If several
                // rows share that pair, the Id taken is the first one Access returns. If the
                // search finds no rows, the count is still returned and Id keeps its old value.
                cmdstr = "select top 1 [Id] from " + SETTINGS_SHEET_NAME + " WHERE [Url] = ? and [Keywords] = ?";
                OleDbDataAdapter myComm1 = new OleDbDataAdapter(cmdstr, myConn);
                myComm1.SelectCommand.Parameters.AddWithValue("@Url", editContent.Url ?? "");
                myComm1.SelectCommand.Parameters.AddWithValue("@Keywords", editContent.KeyWords ?? "");
                OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm1);
                cb.QuotePrefix = "[";
                cb.QuoteSuffix = "]";


                DataSet ds0 = new DataSet();
                myComm1.Fill(ds0, SETTINGS_SHEET_NAME);
                int n = ds0.Tables[SETTINGS_SHEET_NAME].Rows.Count;
                if (n > 0)
                {
                    editContent.Id = int.Parse(ds0.Tables[SETTINGS_SHEET_NAME].Rows[0][0].ToString());
                }

                return count;
            }
            catch
            {
                // Any failure, including one after the insert has succeeded, returns 0. A caller
                // cannot tell from the result whether the row was written.
                return 0;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 更新一行
        /// </summary>
        /// <param name="editContent"></param>
        /// <returns></returns>
        public int UpdateSettingItem(MainForm.EditContent editContent)
        {
            OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
            try
            {
                myConn.Open();
                // Url and Keywords are bound as parameters, while Id is placed into the text. The
                // return value is the number of rows changed, and 0 also stands for failure.
                string cmdstr = "UPDATE " + SETTINGS_SHEET_NAME + " SET [Url]=?,[Keywords]=? WHERE [Id] like'" + editContent.Id + "'";

                OleDbCommand myComm = new OleDbCommand(cmdstr, myConn);
                myComm.Parameters.AddWithValue("@Url", editContent.Url ?? "");
                myComm.Parameters.AddWithValue("@Keywords", editContent.KeyWords ?? "");
                return myComm.ExecuteNonQuery();

            }
            catch
            {
                return 0;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 以新的表刷新设置表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool FlushSetting(List<MainForm.EditContent> list)
        {
            lock (lockN)
            {
                OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
                // Open sits outside the try, so a failure to open the database throws to the
                // caller instead of returning false.
                myConn.Open();
                try
                {
                    OleDbDataAdapter myComm = new OleDbDataAdapter("select * from " + SETTINGS_SHEET_NAME, myConn);
                    OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm);


                    cb.QuotePrefix = "[";
                    cb.QuoteSuffix = "]";


                    DataSet ds0 = new DataSet();
                    myComm.Fill(ds0, SETTINGS_SHEET_NAME);

                    // Delete on a row loaded by Fill only marks the row as deleted, so Rows.Count
                    // stays the same and the index walks every original row.
                    for (int i = 0; i < ds0.Tables[SETTINGS_SHEET_NAME].Rows.Count; i++)
                    {
                        ds0.Tables[SETTINGS_SHEET_NAME].Rows[i].Delete();
                    }

                    //插入数据
                    foreach (MainForm.EditContent sc in list)
                    {
                        // Only Url and Keywords are filled in, so any Ids passed in the list are
                        // not written. The single Update call afterwards sends the generated
                        // deletes and inserts together, and the builder needs key information on
                        // the table to create the delete commands.
                        System.Data.DataRow dr = ds0.Tables[SETTINGS_SHEET_NAME].NewRow();
                        dr["Url"] = sc.Url;
                        dr["Keywords"] = sc.KeyWords;
                        ds0.Tables[SETTINGS_SHEET_NAME].Rows.Add(dr);
                    }

                    //大家都要做更新，不然中间失败了会导致不一致
                    myComm.Update(ds0.Tables[SETTINGS_SHEET_NAME]);

                    myConn.Close();
                    return true;
                }
                catch
                {
                    // A null list, a failing generated command or any other error ends here with
                    // false. The connection is closed in this path as well as after success.
                    myConn.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// 写入匹配的记录
        /// </summary>
        /// <param name="fetchingData"></param>
        public void WriteRecord(ParserUrl.FetchingData fetchingData)
        {
            OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);
            try
            {
                myConn.Open();

                // Sums three counts for the same keyword: rows whose LinkUrl equals the link, rows
                // whose Url equals the link, and rows whose LinkUrl equals the page Url. The
                // parameter order below must match the order of the question marks, because OleDb
                // binds by position and not by name.
                string isExist = "select sum(C1.count1+C2.count2+C3.count3) from "
                 + "(select count(*) as count1 from 匹配记录 WHERE KeyWords=? and LinkUrl=?) C1"
                 + ",(select count(*) as count2 from 匹配记录 WHERE KeyWords=? and Url=?) C2"
                 + ",(select count(*) as count3 from 匹配记录 WHERE KeyWords=? and LinkUrl=?) C3";

                OleDbCommand Comm = new OleDbCommand(isExist, myConn);
                Comm.Parameters.AddWithValue("@Keyword1", fetchingData.Keyword ?? "");
                Comm.Parameters.AddWithValue("@LinkUrl1", fetchingData.LinkUrl ?? "");
                Comm.Parameters.AddWithValue("@Keyword2", fetchingData.Keyword ?? "");
                Comm.Parameters.AddWithValue("@Url2", fetchingData.LinkUrl ?? "");
                Comm.Parameters.AddWithValue("@Keyword3", fetchingData.Keyword ?? "");
                Comm.Parameters.AddWithValue("@LinkUrl3", fetchingData.Url ?? "");
                object sum = Comm.ExecuteScalar();
                int count = 0;
                // If the sum comes back unparseable, count stays 0 and the record is inserted; a null
                // scalar would throw here and be caught below, so nothing is written.
                Int32.TryParse(sum.ToString(), out count);
                
                //不需要再往数据库中插了
                if (count > 0 )
                {
                    // Any earlier row matching one of the three pairs stops the insert, so the
                    // same keyword and link are stored once.
                    myConn.Close();
                    return;
                }

                // BeSent is written as the literal '0', which is exactly what ReadRecord filters
                // on, so every new record starts out unsent.
                string cmdstr = " INSERT INTO " + MATCHING_SHEET_NAME + "([Url],[KeyWords],[LinkUrl],[LinkTitle],[Time],[BeSent]) VALUES(?,?,?,?,?,'0')";

                OleDbCommand myComm = new OleDbCommand(cmdstr, myConn);
                myComm.Parameters.AddWithValue("@Url", fetchingData.Url ?? "");
                myComm.Parameters.AddWithValue("@KeyWords", fetchingData.Keyword ?? "");
                myComm.Parameters.AddWithValue("@LinkUrl", fetchingData.LinkUrl ?? "");
                myComm.Parameters.AddWithValue("@LinkTitle", fetchingData.LinkTitle ?? "");
                // The time is stored as text in the current culture's format, and ReadRecord
                // parses it back with DateTime.TryParse.
                myComm.Parameters.AddWithValue("@Time", fetchingData.FetchingTime.ToString());
                myComm.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                // Errors, including a null fetchingData, are only printed to the console; the
                // caller gets no signal that the record was not written.
                System.Console.WriteLine(e.Message);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 读取第一条未被发送的匹配记录
        /// </summary>
        /// <returns></returns>
        public ParserUrl.FetchingData ReadRecord(ref int Id)
        {
            // Returns null when no unsent row exists or when the read fails, and in both cases Id
            // is left as the caller passed it.
            ParserUrl.FetchingData fetchingData = new ParserUrl.FetchingData();
            OleDbConnection myConn = new OleDbConnection(CONNECTION_STRING);

            try
            {
                myConn.Open();
                // Without ORDER BY, "top 1" is whichever unsent row Access returns first. The
                // numeric indexes below follow this select list: 0 Url, 1 KeyWords, 2 LinkUrl, 3
                // Time, 4 编号, 5 LinkTitle.
                OleDbDataAdapter myComm = new OleDbDataAdapter("select top 1 [Url],[KeyWords],[LinkUrl],[Time],[编号],[LinkTitle] from " + MATCHING_SHEET_NAME + " WHERE [BeSent] like'0'", myConn);
                OleDbCommandBuilder cb = new OleDbCommandBuilder(myComm);


                cb.QuotePrefix = "[";
                cb.QuoteSuffix = "]";


                myConn.Close();
                DataSet ds0 = new DataSet();
                myComm.Fill(ds0, MATCHING_SHEET_NAME);

                int n = ds0.Tables[MATCHING_SHEET_NAME].Rows.Count;
                if (n > 0)
                {

                    fetchingData.Url = ds0.Tables[MATCHING_SHEET_NAME].Rows[0][0].ToString();
                    fetchingData.Keyword = ds0.Tables[MATCHING_SHEET_NAME].Rows[0][1].ToString();
                    fetchingData.LinkUrl = ds0.Tables[MATCHING_SHEET_NAME].Rows[0][2].ToString();
                    // A Time value that cannot be read, e.g. one written under other regional
                    // settings, leaves FetchingTime empty, so the row is still handed out and
                    // does not hide the unsent records behind it.
                    DateTime.TryParse(ds0.Tables[MATCHING_SHEET_NAME].Rows[0][3].ToString(), out fetchingData.FetchingTime);
                    // Id receives 编号, the same column that SetSentFlag matches on.
                    Id = int.Parse(ds0.Tables[MATCHING_SHEET_NAME].Rows[0][4].ToString());
                    fetchingData.LinkTitle = ds0.Tables[MATCHING_SHEET_NAME].Rows[0][5].ToString();
                }
                else
                {
                    fetchingData = null;
                }
                return fetchingData;
            }
            catch
            {
                myConn.Close();
                fetchingData = null;
                return fetchingData;
            }
        }

        /// <summary>
        /// Data.mdb is a relative path, so the file is looked up from the process's current working
        /// directory.
        /// </summary>
        private const string CONNECTION_STRING = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=Data.mdb";
        private const string SETTINGS_SHEET_NAME = "配置";
        private const string MATCHING_SHEET_NAME = "匹配记录";
        /// <summary>
        /// A public lock object, so outside code can serialize its own work with the methods here
        /// that lock on it.
        /// </summary>
        public object lockN = new object();
    }

}

-- 表结构: 配置 holds the watch list, 匹配记录 the matches found (all text, as AccessDBUtil writes them).
CREATE TABLE 配置 (Id INTEGER PRIMARY KEY AUTOINCREMENT, Url TEXT, Keywords TEXT);
CREATE TABLE 匹配记录 (编号 INTEGER PRIMARY KEY AUTOINCREMENT, Url TEXT, KeyWords TEXT, LinkUrl TEXT, LinkTitle TEXT, Time TEXT, BeSent TEXT);

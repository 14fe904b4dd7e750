-- 系統編號，每年一列
CREATE TABLE actWay (
    acwYear int NOT NULL PRIMARY KEY,
    acwNo int NOT NULL
);

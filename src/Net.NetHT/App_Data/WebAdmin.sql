-- The WebAdmin database of Net.Net HT for MariaDB: what the site reads and writes. It loads again over itself.
CREATE DATABASE IF NOT EXISTS WebAdmin;
USE WebAdmin;

-- The session key of each user (Diet session), registered on the user's first hand-off.
CREATE TABLE IF NOT EXISTS WADietSession (
    UserId VARCHAR(100) NOT NULL,
    GroupId VARCHAR(100) NOT NULL,
    SessionId VARCHAR(500) NOT NULL,
    PRIMARY KEY (UserId, GroupId)
);

-- The users; EMailId is stored compressed (Base64 of its GZip bytes).
CREATE TABLE IF NOT EXISTS WAUser (
    UserId VARCHAR(100) NOT NULL,
    GroupId VARCHAR(100) NOT NULL,
    EMailId VARCHAR(1000),
    PRIMARY KEY (UserId, GroupId)
);

CREATE OR REPLACE PROCEDURE stp_WAInsertDietSession(IN pUserId VARCHAR(100), IN pSessionId VARCHAR(500), IN pGroupId VARCHAR(100))
    INSERT INTO WADietSession (UserId, GroupId, SessionId) VALUES (pUserId, pGroupId, pSessionId);

CREATE OR REPLACE PROCEDURE stp_WAGetDietSession(IN pUserId VARCHAR(100), IN pGroupId VARCHAR(100))
    SELECT SessionId FROM WADietSession WHERE UserId = pUserId AND GroupId = pGroupId;

CREATE OR REPLACE PROCEDURE stp_WAGetUser(IN pUserId VARCHAR(100), IN pGroupId VARCHAR(100))
    SELECT EMailId FROM WAUser WHERE UserId = pUserId AND GroupId = pGroupId;

-- The user of Web.config's WEBADMIN_CONN_STRING.
CREATE USER IF NOT EXISTS 'webadmin'@'127.0.0.1' IDENTIFIED BY 'webadmin';
GRANT SELECT, INSERT, EXECUTE ON WebAdmin.* TO 'webadmin'@'127.0.0.1';

CREATE DATABASE IF NOT EXISTS Podcast_Scores;
USE Podcast_Scores;
CREATE TABLE IF NOT EXISTS ByDate (
  DoID VARCHAR(64) PRIMARY KEY,
  Episode VARCHAR(255),
  Field VARCHAR(16),
  R INT,
  Date DATE,
  Days INT,
  Score INT,
  Description TEXT,
  AudioBurst VARCHAR(255),
  YouTube VARCHAR(255),
  Spotify VARCHAR(255),
  Updated VARCHAR(32),
  Anchor VARCHAR(255),
  Google VARCHAR(255)
);
CREATE USER IF NOT EXISTS 'meltarix'@'localhost' IDENTIFIED BY 'meltarix';
GRANT ALL ON Podcast_Scores.* TO 'meltarix'@'localhost';

-- The ByDate rows that the pages in stubs/web belong to: two episodes already kept (the third is new on the dashboard).
USE Podcast_Scores;
DELETE FROM ByDate;
INSERT INTO ByDate VALUES
('e2a1b3c', 'Dr. Ada Lovelace, Computer Engineering and Poetry', 'Physical', 100, CURDATE() - INTERVAL 1 DAY, 1, 100,
 'Ada Lovelace on engines that compute and the poetry of numbers.', 'http://search.audioburst.com/search?q=Ada+Lovelace,',
 'https://www.google.com/search?q=Sample+Podcast+Jane+Host+Ada+Lovelace+YouTube', 'https://open.spotify.com/episode/4lovelacePoetry',
 '2020-01-01 00:00:00', 'https://anchor.fm/samplepodcast/episodes/Dr--Ada-Lovelace--Computer-Engineering-and-Poetry-e2a1b3c', NULL),
('e5d4c3b', 'Dr. Alan Turing, Economics of Thinking Machines', 'Social', 500, CURDATE() - INTERVAL 8 DAY, 8, 1500,
 'Alan Turing on what thinking machines are worth.', 'http://search.audioburst.com/search?q=Alan+Turing,',
 'https://youtu.be/turing01', 'https://open.spotify.com/episode/2turingMachines',
 '2020-01-01 00:00:00', 'https://anchor.fm/samplepodcast/episodes/Dr--Alan-Turing--Economics-of-Thinking-Machines-e5d4c3b', NULL);

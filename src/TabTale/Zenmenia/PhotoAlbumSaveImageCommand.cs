namespace TabTale.Zenmenia
{
    using System;
    using System.IO;
    using strange.extensions.command.impl;

    /// <summary>
    /// Keeps a photo in the album: the file is copied under a new name into the album folder, since
    /// the next shot overwrites it, and the photo strip gains it.
    /// </summary>
    public class PhotoAlbumSaveImageCommand : Command
    {
        [Inject]
        public string imagePath { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        public override void Execute()
        {
            Directory.CreateDirectory(gameData.PhotoAlbumPath);
            // Ticks keep the names in the order the photos were taken.
            string pAlbumImagePath = Path.Combine(gameData.PhotoAlbumPath, DateTime.Now.Ticks + ".png");
            File.Copy(imagePath, pAlbumImagePath);
            gameData.AddPhotoAlbumImage(pAlbumImagePath);
        }
    }
}

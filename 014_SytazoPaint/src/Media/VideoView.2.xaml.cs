namespace Sytazo.Paint.Media;

public partial class VideoView
{
	public VideoView(Video video)
	{
		InitializeComponent();
		// Bindings in the view resolve against the Video itself.
		DataContext = video;
	}
}

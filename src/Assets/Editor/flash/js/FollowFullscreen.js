
window.enterFullScreen = function () { var request = new XMLHttpRequest(); request.open("GET", "[EnterFullScreenUrl]"); request.send(); };
window.exitFullScreen = function () { var request = new XMLHttpRequest(); request.open("GET", "[ExitFullScreenUrl]"); request.send(); };

// Shows the procedure whose div has the given id and hides all other procedures.
function ShowOnly(id) {
    var divs = document.getElementsByTagName("div");
    for (var i = 0; i < divs.length; i++) {
        if (divs[i].className == "procedure") {
            divs[i].style.display = (divs[i].id == id) ? "block" : "none";
        }
    }
}
